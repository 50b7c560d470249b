/*
 * Holds the default main window size used by ElectronApp and a file-not-found error count limit.
 */
namespace BelraVex.Atlas.BlazorViewer;

public static class ViewerConsts
{
  public const int AppDefaultWidth = 1200;
  
  public const int AppDefaultHeight = 800;

  public const int EVBENORMapSavingMaxFileNotFoundErrorsCount = 5;
}
