/*
 * Describes a tree node with display text, an expandable flag and child nodes, and gives a static
 * recursive sort over such trees.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

public interface IWorkspaceItem
{
    string DbId { get; set; }

    string Value { get; init; }

    string Text { get; set; }

    bool Expandable { get; set; }

    List<IWorkspaceItem> ChildrenList { get; set; }

    public static virtual IWorkspaceItem Create(string path, bool expandable) => null;

    public static List<IWorkspaceItem> Sort(IEnumerable<IWorkspaceItem> items)
    {
        foreach (var item in items)
        {
            if(item.ChildrenList.Count > 0)
                item.ChildrenList = Sort(item.ChildrenList);
        }

        // Children are re-sorted in place first, then expandable items come before the rest, each
        // group ordered by Text ignoring case.
        return items.OrderByDescending(c=> c.Expandable)
            .ThenBy(c => c.Text, StringComparer.OrdinalIgnoreCase).ToList();
    }
}
