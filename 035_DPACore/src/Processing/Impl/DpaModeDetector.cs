/*
 * Decides whether DPA runs in a given process, using environment variables and machine-wide
 * registry values. Precedence is a per-process JETBRAINS_DPA_MODE, then the global registry mode,
 * then JETBRAINS_DPA_AGENT_ENABLE, then whether another profiler is active. The profiler check
 * looks at the process environment or the registry, and an active profiler means Disabled.
 * Otherwise the result is EnabledAwaitProfiler. The environment overloads and ProcessStartInfo all
 * feed the same three-value decision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DPA.Core.Session;
using JetBrains.Util;
using JetBrains.Diagnostics;
using JetBrains.Util.Interop;
using JetBrains.Util.Logging;
using Microsoft.Win32;

namespace DPA.Core.Processing.Impl
{
  public class DpaModeDetector
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<DpaModeDetector>();

    /// <summary>
    /// Combines the pid with the process start timestamp in lowercase hex, so a reused pid yields a
    /// different name. For example, pid 1234 with timestamp 0x1A2B gives JBDpa_1234_1a2b.
    /// </summary>
    public static string GetDpaDisableEventName(int pid)
    {
      var processStartTimestamp = ProcessUtil.GetProcessStartTimestamp((uint)pid).Unwrap();
      return $"JBDpa_{pid}_{processStartTimestamp:x}";
    }

    public static string GetDpaDisableEventName(Process process)
    {
      return GetDpaDisableEventName(process.Id);
    }

    /// <summary>
    /// Reads another process's environment. Null values become empty strings.
    /// </summary>
    public static DpaAppliedMode GetAppliedMode(int pid)
    {
      try
      {
        var environmentVariables = new Dictionary<string, string>();
        foreach (DictionaryEntry entry in EnvironmentVariablesHelper.GetEnvironmentVariables(Process.GetProcessById(pid)))
          environmentVariables.Add(entry.Key.ToString(), entry.Value?.ToString() ?? string.Empty);
        return GetAppliedMode(environmentVariables);
      }
      catch (Exception e)
      {
        ourLogger.Info($"Can't get process info: {e.Message}");
        return DpaAppliedMode.EnabledAwaitProfiler;
      }
    }

    /// <summary>
    /// Parses the same three inputs as GetAppliedMode but returns them separately. A profiling
    /// variable counts only if it parses as a nonzero unsigned number, so "1" gives true while "-1"
    /// or "abc" give false. A missing or unparsable agent variable gives null, and "0" gives false.
    /// </summary>
    public static void ParseEnvironment(IDictionary<string, string> environment, out bool processIsUnderProfiling, out bool? processIsAgentEnable, out DpaMode processDpaMode)
    {
      processIsUnderProfiling
        = (environment.TryGetValue("COR_ENABLE_PROFILING", out var corEnableProfilingString) &&
           uint.TryParse(corEnableProfilingString, out var corEnableProfiling) && corEnableProfiling != 0)
          || (environment.TryGetValue("CORECLR_ENABLE_PROFILING", out var corecrlrEnableProfilingString) &&
              uint.TryParse(corecrlrEnableProfilingString, out var corecrlrEnableProfiling) &&
              corecrlrEnableProfiling != 0);

      processIsAgentEnable
        = environment.TryGetValue("JETBRAINS_DPA_AGENT_ENABLE", out var isAgentEnableString) &&
          uint.TryParse(isAgentEnableString, out var isAgentEnable)
          ? isAgentEnable != 0
          : (bool?)null;

      processDpaMode = environment.TryGetValue("JETBRAINS_DPA_MODE", out var dpaModeString)
        ? ToDpaMode(dpaModeString)
        : DpaMode.Auto;
    }

    /// <summary>
    /// Parses exactly like ParseEnvironment and then applies the shared decision.
    /// </summary>
    public static DpaAppliedMode GetAppliedMode(IDictionary<string, string> environment)
    {
      var isUnderProfiling
        = (environment.TryGetValue("COR_ENABLE_PROFILING", out var corEnableProfilingString) &&
           uint.TryParse(corEnableProfilingString, out var corEnableProfiling) && corEnableProfiling != 0)
          || (environment.TryGetValue("CORECLR_ENABLE_PROFILING", out var corecrlrEnableProfilingString) &&
              uint.TryParse(corecrlrEnableProfilingString, out var corecrlrEnableProfiling) &&
              corecrlrEnableProfiling != 0);

      var isAgentEnable
        = environment.TryGetValue("JETBRAINS_DPA_AGENT_ENABLE", out var isAgentEnableString) &&
          uint.TryParse(isAgentEnableString, out var isAgentEnableValue)
          ? isAgentEnableValue != 0
          : (bool?)null;

      var dpaMode = environment.TryGetValue("JETBRAINS_DPA_MODE", out var dpaModeString)
        ? ToDpaMode(dpaModeString)
        : DpaMode.Auto;

      return GetAppliedMode(dpaMode, isAgentEnable, isUnderProfiling);
    }

    public static DpaAppliedMode GetAppliedMode(ProcessTree.ProcessStartInfo processStartInfo)
      => GetAppliedMode(processStartInfo.DpaMode, processStartInfo.IsAgentEnable, processStartInfo.IsUnderProfiling);
    
    /// <summary>
    /// Example: mode Auto, global Auto, agent null, and COR_ENABLE_PROFILING=1 give Disabled. The
    /// same inputs with agent "1" give EnabledIgnoreProfiler, because the agent setting is checked
    /// before profiling.
    /// </summary>
    public static DpaAppliedMode GetAppliedMode(DpaMode processDpaMode, bool? processIsAgentEnable, bool processIsUnderProfiling)
    {
      switch (processDpaMode)
      {
        case DpaMode.Auto:
          break;
        case DpaMode.Disabled:
          return DpaAppliedMode.Disabled;
        case DpaMode.Enabled:
          return DpaAppliedMode.EnabledIgnoreProfiler;
      }

      var dpaMode = GlobalDpaMode;
      switch (dpaMode)
      {
        case DpaMode.Auto:
          break;
        case DpaMode.Disabled:
          return DpaAppliedMode.Disabled;
        case DpaMode.Enabled:
          return DpaAppliedMode.EnabledIgnoreProfiler;
      }

      if (processIsAgentEnable != null)
        return processIsAgentEnable.Value ? DpaAppliedMode.EnabledIgnoreProfiler : DpaAppliedMode.Disabled;

      if (processIsUnderProfiling || IsGlobalProfiling)
        return DpaAppliedMode.Disabled;

      return DpaAppliedMode.EnabledAwaitProfiler;
    }

    /// <summary>
    /// Always false off Windows. On Windows it checks both COR_ENABLE_PROFILING and
    /// CORECLR_ENABLE_PROFILING in the native and 32-bit views of the machine .NETFramework key. A
    /// missing value or a read error counts as 0.
    /// </summary>
    private static bool IsGlobalProfiling
    {
      get
      {
        bool CheckParameter(RegistryEx.RegistryHiveAccess hiveAccess, string parameterName)
          => (hiveAccess.GetDwordValue(BackSlashSeparatedRelativePath.Parse(@"SOFTWARE\Microsoft\.NETFramework"), parameterName, OnError.Ignore) ?? 0) != 0;

        if (!RuntimeInfo.IsRunningUnderWindows)
          return false;

        var globalInWin64 = Registry.LocalMachine.InSystemNative();
        if (CheckParameter(globalInWin64, "COR_ENABLE_PROFILING"))
          return true;
        if (CheckParameter(globalInWin64, "CORECLR_ENABLE_PROFILING"))
          return true;

        // for wow32
        var globalInWin32 = Registry.LocalMachine.InWin32();
        if (CheckParameter(globalInWin32, "COR_ENABLE_PROFILING"))
          return true;
        if (CheckParameter(globalInWin32, "CORECLR_ENABLE_PROFILING"))
          return true;

        return false;
      }
    }

    /// <summary>
    /// Reads only the native registry view. A missing value passes null to ToDpaMode and becomes
    /// Auto.
    /// </summary>
    private static DpaMode GlobalDpaMode
    {
      get
      {
        if (!RuntimeInfo.IsRunningUnderWindows)
          return DpaMode.Auto;

        var globalInWin64 = Registry.LocalMachine.InSystemNative();
        var modeString = globalInWin64.GetStringValue(BackSlashSeparatedRelativePath.Parse(@"SOFTWARE\Microsoft\.NETFramework"), "JETBRAINS_DPA_MODE", OnError.Ignore);
        return ToDpaMode(modeString);
      }
    }

    /// <summary>
    /// Matching is exact and case-sensitive. "enable", null and any other string all map to Auto.
    /// </summary>
    public static DpaMode ToDpaMode(string value)
    {
      switch (value)
      {
        case "ENABLE":
          return DpaMode.Enabled;
        case "DISABLE":
          return DpaMode.Disabled;
        default:
          return DpaMode.Auto;
      }
    }
  }
}
