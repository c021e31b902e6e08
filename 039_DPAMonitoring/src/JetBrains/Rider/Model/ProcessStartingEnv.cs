namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The environment of a starting process that decides how it is analysed: the DPA mode, the DPA agent switch and
  /// the CLR profiler switches, as the frontend reads them.
  /// </summary>
  public sealed record ProcessStartingEnv(string DpaMode, string DpaAgentEnable, string ClrEnableProfiling, string EnableProfiling);
}
