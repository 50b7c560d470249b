namespace Atlas.Tests;

/// <summary>
/// Sample files under Data/ and scratch folders for the tests.
/// </summary>
public static class TestData
{
	public static string Path(string name) => System.IO.Path.Combine(AppContext.BaseDirectory, "Data", name);

	public static string NewFolder()
	{
		var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "atlas-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}
}
