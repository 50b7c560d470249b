/*
 * Represents an open code file as an editor tab, carrying its Monaco text model, language, and the
 * cursor and scroll state to restore.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Classes;

using System.IO;
using BlazorMonaco;
using BlazorMonaco.Editor;
using Types;
using BelraVex.Atlas.AtlasCoreLibrary;

public class CodeEditorTab : EditorTab
{
    public bool FromPVSMap { get; set; }

    /// <summary>
    /// The label and the description both come from the normalized path: the label is just the file
    /// name, the description is the whole path.
    /// </summary>
    public CodeEditorTab(TextModel textModel, string filePath, ProgramLanguage language, bool fromPVSMap) : base(
        Path.GetFileName(AtlasUtils.NormalizePath(filePath)),
        AtlasUtils.NormalizePath(filePath)
    )
    {
        Language  = language;
        TextModel = textModel;
        FromPVSMap = fromPVSMap;
    }
    
    public TextModel TextModel { get; set; }
    
    public ProgramLanguage Language { get; set; }

    public Position Position { get; set; }
    
    public double? ScrollLeft { get; set; }
    
    public double? ScrollTop { get; set; }
}
