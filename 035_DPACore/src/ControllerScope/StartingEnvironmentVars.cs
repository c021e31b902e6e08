namespace DPA.Core.ControllerScope
{
  /// <summary>
  /// The values of the environment variables that decide how a starting process is analysed: the DPA mode, whether
  /// the DPA agent is enabled, and whether a CLR profiler is enabled (under its two names).
  /// </summary>
  public readonly record struct StartingEnvironmentVars(string DpaMode, string DpaAgentEnable, string ClrEnableProfiling,
    string EnableProfiling);
}
