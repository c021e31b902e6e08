// Stands in for the memory profiler libraries' user interface texts.
namespace JetBrains.dotMemory.Resources;

public static class TextResources
{
  public static string Options_ShowUnmanagedMemory_Label => "Show unmanaged memory";
  public static string Word_days => "days";
  public static string AutoCleanupByDateCheckBoxText => "Delete workspaces older than";
  public static string AutoCleanupBySizeCheckBoxText => "Delete oldest workspaces when they take more than";
  public static string Options_BackendGpuSwitch_Label => "Render with the GPU";
  public static string Options_BackendCommandLineArgs_Label => "Profiler process arguments:";
  public static string Options_WorkspaceStorageDirectory_RiderLabel => "Workspaces";
  public static string Options_StorageLocation_Label => "Storage location:";
  public static string Options_StorageLocation_PathIsNotWriteable => "The folder {0} is not writable";
  public static string Options_OtherSection_RiderLabel => "Other";
  public static string Automation_Title => "Get Snapshots by Condition";
  public static string DacNotFoundDialog_Title => "Debugger Access Library Not Found";
  public static string DebuggerLibsInfoDialog_Title => "Debugger Libraries";
  public static string NavigateToDeclaration_Dialog_Title => "Navigate to Declaration";
}
