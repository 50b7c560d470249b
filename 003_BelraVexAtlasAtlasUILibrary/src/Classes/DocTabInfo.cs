/*
 * Holds a documentation tab's URL together with its HTML content.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public class DocTabInfo
{
    public string Url { get; set; }
    
    public string Html { get; set; }
}
