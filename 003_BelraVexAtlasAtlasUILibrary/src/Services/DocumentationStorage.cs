/*
 * Loads two embedded JSON resources into key-to-text dictionaries when the object is built. If
 * either resource fails to parse, its property falls back to an empty dictionary, so neither Docs
 * nor DocsRu is null after construction.
 */
using Newtonsoft.Json;
using BelraVex.Atlas.AtlasUILibrary.Resources;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class DocumentationStorage
{
    public DocumentationStorage()
    {
        LoadDiagnosticsHtml();
    }
        
    public IReadOnlyDictionary<string, string> Docs { get; private set; }

    public IReadOnlyDictionary<string, string> DocsRu { get; private set; }

    private void LoadDiagnosticsHtml()
    {
        try
        {
            Docs = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resource.WarningDocs);
        }
        catch { }

        try
        {
            DocsRu = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resource.WarningDocs_ru);
        }
        catch { }

        Docs = Docs ?? new Dictionary<string, string>();
        DocsRu = DocsRu ?? new Dictionary<string, string>();
    }
}
