// Stands in for the profiler libraries' user interface texts.

namespace JetBrains.DotTrace.DataStructures.Resources;

/// <summary>
/// Gives the interface texts as fixed English strings: every property returns the same literal on
/// each read. Some texts hold composite-format placeholders to be filled by the caller. For
/// example, Filters_Enum_MultipleSelected with 3 and "threads" gives "3 threads", and
/// SnapshotProcessing_ProcessingWithPercent_RowText with 42 gives "Processing... 42%".
/// </summary>
public static class UIResources
{
  public static string AutoCleanupByDateCheckBoxText => "Delete temporary snapshots older than";

  public static string AutoCleanupBySizeCheckBoxText => "Delete the oldest temporary snapshots when they take more than";

  public static string Backtraces_Header => "Backtraces header";

  public static string CallTree_NavigateToCode_ActionText => "Call tree navigate to code action text";

  public static string CallTree_Navigate_Disambiguate => "Call tree navigate disambiguate";

  public static string DaysSingularPluralForm => "days";

  public static string DiskManagement_Cleanup_LinkText => "Clean up";

  public static string DiskManagement_ClearTemporarySnapshots_LinkText => "Disk management clear temporary snapshots link text";

  public static string DiskManagement_Configure_LinkText => "Configure";

  public static string DiskManagement_Created_Column => "Disk management created column";

  public static string DiskManagement_EmptySize => "empty";

  public static string DiskManagement_Header => "Temporary snapshots:";

  public static string DiskManagement_LastOpened_Column => "Disk management last opened column";

  public static string DiskManagement_ManageStorage_LinkText => "Disk management manage storage link text";

  public static string DiskManagement_ProfilingType_Column => "Disk management profiling type column";

  public static string DiskManagement_RemoveAllTemp_No => "Cancel";

  public static string DiskManagement_RemoveAllTemp_Text => "Remove all temporary snapshots from the disk?";

  public static string DiskManagement_RemoveAllTemp_Title => "Remove temporary snapshots";

  public static string DiskManagement_RemoveAllTemp_Yes => "Remove";

  public static string DiskManagement_Size_Column => "Disk management size column";

  public static string DiskManagement_Snapshot_Column => "Disk management snapshot column";

  public static string DiskManagement_StorageContents_HeaderText => "Disk management storage contents header text";

  public static string FailedToOpenSnapshot_DownloadDotTrace241_Notification => "The snapshot needs a newer profiler to open";

  public static string FailedToOpenSnapshot_SnapshotNewerThanViewer => "Failed to open snapshot snapshot newer than viewer";

  public static string Filters_AllX => "All {0}";

  public static string Filters_All_Value => "All";

  public static string Filters_Enum_MultipleSelected => "{0} {1}";

  public static string Filters_EventsHeader => "Events";

  public static string Filters_Off_Value => "Off";

  public static string Filters_On_Value => "On";

  public static string Filters_Popup_TooManyItems => "Filters popup too many items";

  public static string Filters_Reset_ButtonText => "Reset";

  public static string Filters_Reset_ButtonTooltip => "Filters reset button tooltip";

  public static string FlameGraph_ToggleButtonText => "Flame graph toggle button text";

  public static string FlameGraph_ToggleButtonTooltip => "Flame graph toggle button tooltip";

  public static string GroupByThread_Header => "Group by thread header";

  public static string Hotspots_Header => "Hotspots header";

  public static string Managed => "managed";

  public static string Mono => "Mono";

  public static string NetOrNetCore => ".NET / .NET Core";

  public static string Options_AutoDelete_Header => "Options auto delete header";

  public static string Options_StorageLocation_Label => "Storage location:";

  public static string Options_StorageLocation_PathIsNotWriteable => "The folder {0} is not writeable";

  public static string Options_TemporaryStorage_Header => "Temporary snapshot storage";

  public static string ProfilingApiMessage => "Profiling api message";

  public static string ProfilingTestsMessage => "Profiling tests message";

  public static string RiderActions_JumpToSource => "Jump to source";

  public static string RiderIntegrationPresentableName => "IDE integration";

  public static string SnapshotList_Open_ActionText => "Open";

  public static string SnapshotList_UnknownProfilingType => "Snapshot list unknown profiling type";

  public static string SnapshotOpening_DownloadDotTrace241 => "Download a newer profiler";

  public static string SnapshotOpening_DownloadLatestRider => "Update the IDE";

  public static string SnapshotProcessing_ProcessingWithPercent_RowText => "Processing... {0}%";

  public static string SnapshotProcessing_Processing_RowText => "Processing...";

  public static string SnapshotProcessing_SelectRowToSeeDetails => "Snapshot processing select row to see details";

  public static string SnapshotProcessing_ShowSnapshot_ButtonText => "Show snapshot";

  public static string SnapshotProcessing_UnreliableDataInSnapshot => "Snapshot processing unreliable data in snapshot";

  public static string StartingTheProfilingSession => "Starting the profiling session";

  public static string TooManySnapshotsSimulatneously => "{0} snapshots are selected";

  public static string TooManySnapshotsSimulatneously_Export => "Too many snapshots simulatneously export";

  public static string TooManySnapshotsSimulatneously_Open => "Too many snapshots simulatneously open";

  public static string Unity20183_OrLater => "Unity 2018.3 or later";

  public static string UseCrossPlatformViewer => "Use the cross-platform viewer";

  public static string UseCrossPlatformViewerComment => "Use cross platform viewer comment";

  public static string WaitingForWeb => "Waiting for web";

  public static string WaitingForXRuntime => "Waiting for the {0} application to start";
}
