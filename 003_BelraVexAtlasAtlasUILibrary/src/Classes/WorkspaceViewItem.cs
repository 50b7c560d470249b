/*
 * Node of the MudBlazor workspace tree: it stores a normalized path as its value, keeps its
 * children in ChildrenList, and gets its display text, SVG icon and file-kind flags in Create, the
 * only way to build one. SetExpanded toggles expansion and sets the visibility of the items one
 * and two levels below.
 */
using System.Collections.Generic;
using System.Linq;
using MudBlazor;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;
using System.IO;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public class WorkspaceViewItem : TreeItemData<string>, IWorkspaceItem
{
    public List<IWorkspaceItem> ChildrenList { get; set; } = new List<IWorkspaceItem>();

    /// <summary>
    /// The interface Value reads and writes the base TreeItemData value, so both views share one
    /// string.
    /// </summary>
    string IWorkspaceItem.Value { get => base.Value; init => base.Value = value; }

    /// <summary>
    /// Private, so only Create builds items; the path is normalized here, while Create takes Text
    /// from the raw path.
    /// </summary>
    private WorkspaceViewItem(string path) : base(AtlasUtils.NormalizePath(path))
    {
    }

    public string DbId { get; set; }

    public override bool Expandable { get; set; }

    public override bool Expanded { get; set; }

    public override string Text { get; set; }

    public bool PVSFile { get; private set; }

    public bool ReportFile { get; private set; }

    /// <summary>
    /// Based on ChildrenList, not on the base class's children collection.
    /// </summary>
    public override bool HasChildren => ChildrenList.Count > 0;

    /// <summary>
    /// Items start hidden; folders get the folder icon and directory name, files get the file icon
    /// and file name.
    /// </summary>
    public static IWorkspaceItem Create(string path, bool expandable)
    {
        WorkspaceViewItem item = new WorkspaceViewItem(path)
        {
            Visible = false,
            Expandable = expandable,
            Icon = expandable
                ? "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V8c0-1.1-.9-2-2-2h-8l-2-2z\"/>"
                : "<path d=\"M12.96 9.12h5.28l-5.28-5.28v5.28zM6.24 2.4h7.68l5.76 5.76v11.52c0 1.060-0.86 1.92-1.92 1.92v0h-11.52c-1.066 0-1.92-0.864-1.92-1.920v-15.36c0-1.066 0.854-1.92 1.92-1.92zM6.355 15.36l3.59 3.59 1.363-1.354-2.237-2.237 2.237-2.237-1.363-1.354-3.59 3.59zM17.069 15.36l-3.59-3.59-1.363 1.354 2.237 2.237-2.237 2.237 1.363 1.354 3.59-3.59z\"/>",
            Text = expandable ? new DirectoryInfo(path).Name : Path.GetFileName(path)
        };

        // PVSFile holds only for files named as PVS logs or maps; ReportFile adds external tool
        // reports, so every PVSFile is also a ReportFile.
        item.PVSFile = !expandable && (AtlasUtils.IsPVSLogFile(item.Text) || AtlasUtils.IsPVSMapFile(item.Text));
        item.ReportFile = item.PVSFile || AtlasUtils.IsExternalToolsReportFile(item.Text);

        return item;
    }

    public void SetExpanded(bool expand)
    {
        // Calls on files do nothing.
        if (!Expandable)
        {
            return;
        }

        Expanded = expand;

        if (expand && !Visible)
        {
            Visible = true;
        }

        // Expanding shows each child and only the first grandchild of each child; collapsing hides
        // every child and grandchild. For folder A with children B and C, where B holds B1 and B2:
        // expanding shows B, C and B1 while B2 stays as it was.
        foreach (WorkspaceViewItem child in ChildrenList.OfType<WorkspaceViewItem>())
        {
            child.Visible = expand;
            foreach (WorkspaceViewItem item in child.ChildrenList.OfType<WorkspaceViewItem>())
            {
                item.Visible = expand;
                if (expand)
                {
                    break;
                }
            }
        }

        // After a collapse the first child becomes visible again, so in the example above only B
        // shows.
        if (!expand)
        {
            WorkspaceViewItem firstChild = ChildrenList.FirstOrDefault() as WorkspaceViewItem;
            if (firstChild != null)
            {
                firstChild.Visible = true;
            }
        }
    }
}
