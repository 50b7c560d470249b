// Stand-in for ElectronNET (the Electron host program can't run here).
// Instead of a native file dialog, the question is printed on this program's console and the answer
// is the path typed on standard input; an empty line or closed input means the dialog was cancelled.

using ElectronNET.API.Entities;

namespace ElectronNET.API;

public sealed class Dialog
{
    // One question at a time, so two prompts never mix on the console.
    private readonly SemaphoreSlim ask = new(1, 1);

    public async Task<string[]> ShowOpenDialogAsync(BrowserWindow browserWindow, OpenDialogOptions options)
    {
        var path = await AskPathAsync(
            $"Open dialog ({string.Join(", ", options.Properties ?? [])}): type a full path and press Enter, or an empty line to cancel.");

        return path.Length > 0 ? [path] : [];
    }

    public Task<string> ShowSaveDialogAsync(BrowserWindow browserWindow, SaveDialogOptions options)
    {
        var filters = string.Join("; ", (options.Filters ?? []).Select(filter =>
            $"{filter.Name} ({string.Join(", ", filter.Extensions.Select(extension => "*." + extension))})"));

        return AskPathAsync(
            "Save dialog: type the full path to save to and press Enter, or an empty line to cancel." + Environment.NewLine +
            $"  file types: {filters}" + Environment.NewLine +
            $"  default path: {options.DefaultPath}");
    }

    private async Task<string> AskPathAsync(string question)
    {
        await ask.WaitAsync();
        try
        {
            Console.WriteLine(question);
            Console.Write("> ");

            var line = await Task.Run(Console.ReadLine);
            return string.IsNullOrWhiteSpace(line) ? string.Empty : Path.GetFullPath(line.Trim());
        }
        finally
        {
            ask.Release();
        }
    }
}
