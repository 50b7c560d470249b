/*
 * Builds a real folder layout in a temp folder and checks
 * WorkspaceTreeBuilder.BuildTreeByExtensions on it. On success it returns a tree of the matching
 * files, with folders placed before files. On a missing folder it returns an error and no tree.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace Atlas.Tests.Core;

public class WorkspaceTreeTests
{
	[Fact]
	public void FolderBecomesTreeOfMatchingFilesWithFoldersFirst()
	{
		var root = TestData.NewFolder();
		Directory.CreateDirectory(Path.Combine(root, "src", "util"));
		Directory.CreateDirectory(Path.Combine(root, "docs"));
		Directory.CreateDirectory(Path.Combine(root, ".git"));
		foreach (var file in new[] { "b.cpp", "a.plog", "src/main.cpp", "src/util/x.h", "docs/readme.txt", ".git/hidden.cpp" })
			File.WriteAllText(Path.Combine(root, file), "");

		// The expected tree leaves out docs, which holds only a .txt file, and .git, even though
		// it holds a .cpp file.
		var (tree, error) = WorkspaceTreeBuilder.BuildTreeByExtensions<WorkspaceItem>(root, [".cpp", ".h", ".plog"]);

		Assert.Null(error);
		Assert.Equal(["src", "a.plog", "b.cpp"], tree.Select(i => i.Text));
		Assert.Equal(["util", "main.cpp"], tree[0].ChildrenList.Select(i => i.Text));
		// A file's Value is its full path, built from the root with '/' separators.
		Assert.Equal($"{root}/src/util/x.h", tree[0].ChildrenList[0].ChildrenList.Single().Value);
		Assert.True(tree[0].Expandable);
	}

	[Fact]
	public void MissingFolderGivesError()
	{
		// The failure comes back as a value rather than an exception.
		var (tree, error) = WorkspaceTreeBuilder.BuildTreeByExtensions<WorkspaceItem>("/no/such/folder", [".cpp"]);
		Assert.Null(tree);
		Assert.NotNull(error);
	}
}
