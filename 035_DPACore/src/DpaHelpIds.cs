namespace DPA.Core
{
  /// <summary>
  /// The help topics of the analysis' options pages.
  /// </summary>
  public static class DpaHelpIds
  {
    public const string MemoryAllocationsId = "Dpa_MemoryAllocations_Options";
    public const string SqlId = "Dpa_Sql_Options";
    public const string ProfilingOptionsDebuggingId = "Dpa_Options_Debugging";
    public const string FilteringId = "Dpa_Filtering_Options";
    // No help topic.
    public const string Zero = "";
  }
}
