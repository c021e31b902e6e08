/*
 * Holds per-run IDE overrides and applies them to a user's ProfileConfiguration: a profiling
 * argument, a control kind with a remote endpoint, extra environment variables and a chain
 * profiler. BuildConfiguration clones the user configuration and layers these overrides on top.
 * CleanupConfiguration clones a configuration saved after a run and restores the start flag,
 * control kind and argument from the previously cleaned configuration, so the overrides do not
 * stick. The child-process flag and scope move between argument kinds through a matching get/set
 * pair that knows four argument types.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.DotTrace.Features.Remoting;
using JetBrains.DotTrace.Ide.Core.Common.Actions.Navigation;
using JetBrains.Profiler;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configuration.Argument;
using JetBrains.Profiler.Configuration.Options;
using JetBrains.Profiler.Windows;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Profiler.Windows.Options;
using JetBrains.Profiler.Windows.Signal;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public class IdeProfilingConfiguration
  {
    /// <summary>
    /// When null, BuildConfiguration sets the result's Argument to null, and CleanupConfiguration
    /// leaves the argument alone.
    /// </summary>
    [CanBeNull] private readonly IArgument myArgument;
    /// <summary>
    /// Null means no override; when set, BuildConfiguration changes both the start flag and the
    /// core options.
    /// </summary>
    private readonly ControlKind? myOverridenControlKind;
    private readonly string myOverridenRemoteEndpoint;
    /// <summary>
    /// When null, existing extra variables are kept; when non-null, even an empty array replaces
    /// them.
    /// </summary>
    [CanBeNull] private readonly KeyValueItem[] myEnvVars;
    [CanBeNull] private readonly ChainCoreInfo myChainProfiler;

    public static IdeProfilingConfiguration Create([CanBeNull] IArgument argument,
                                                   [CanBeNull] KeyValueItem[] envVars = null)
    {
      // A plain run: it is not a unit test, and it has no control kind, endpoint or chain profiler
      // override.
      return new IdeProfilingConfiguration(argument, false, default, null, envVars, null);
    }

    public static IdeProfilingConfiguration CreateUnitTestConfiguration([CanBeNull] IArgument argument,
                                                                        ControlKind? overridenControlKind,
                                                                        string overridenRemoteEndpoint,
                                                                        IDictionary<string, string> additionalEnvironment,
                                                                        [CanBeNull] ChainCoreInfo chainProfiler)
    {
      // additionalEnvironment must not be null; an empty dictionary gives an empty array, which
      // clears any extra variables in the built configuration.
      var envVars = additionalEnvironment
        .Select(kvp => new KeyValueItem {Key = kvp.Key, Value = kvp.Value})
        .ToArray();

      return new IdeProfilingConfiguration(argument, true, overridenControlKind, overridenRemoteEndpoint, envVars, chainProfiler);
    }

    public static IdeProfilingConfiguration CreateEmpty()
    {
      // Without an argument, BuildConfiguration sets Argument to null.
      return Create((IArgument)null);
    }

    private IdeProfilingConfiguration(
      [CanBeNull] IArgument argument,
      bool isUnitTestConfiguration,
      ControlKind? overridenControlKind,
      string overridenRemoteEndpoint,
      [CanBeNull] KeyValueItem[] envVars,
      [CanBeNull] ChainCoreInfo chainProfiler)
    {
      myArgument = argument;
      IsUnitTestConfiguration = isUnitTestConfiguration;
      myOverridenControlKind = overridenControlKind;
      myOverridenRemoteEndpoint = overridenRemoteEndpoint;
      myEnvVars = envVars;
      myChainProfiler = chainProfiler;
    }

    public bool HasArgument
    {
      get
      {
        return myArgument != null;
      }
    }

    public bool IsUnitTestConfiguration { get; }

    /// <summary>
    /// Создает конфигуранцию для запуска. Оригинальная конфигурация не меняется
    /// </summary>
    public ProfileConfiguration BuildConfiguration([NotNull] ProfileConfiguration userConfiguration)
    {
      userConfiguration = userConfiguration.Clone();

      // The later steps write into HostOptions and CoreOptions unconditionally, so both must exist
      // first.
      if (userConfiguration.HostOptions == null)
      {
        userConfiguration.HostOptions = new HostOptions();
      }

      if (userConfiguration.CoreOptions == null)
      {
        userConfiguration.CoreOptions = new CoreOptions();
      }

      if (myEnvVars != null)
      {
        ((CoreOptions) userConfiguration.CoreOptions).AdditionalEnvironmentVariables = myEnvVars.ToArray();
      }

      // This is always overwritten: TestRun for unit-test runs and None otherwise.
      userConfiguration.HostOptions.ReprofileDisableReason = IsUnitTestConfiguration
        ? ReprofileDisableReason.TestRun
        : ReprofileDisableReason.None;

      if (myArgument != null)
      {
        // The stored argument is cloned so that it is never mutated. The user's child-process flag
        // is ORed in and the user's scope replaces the clone's. For example, a user flag of true
        // and an override flag of false gives true.
        var arg = myArgument.Clone();
        SetProfileChildProcessesInfo(arg, GetProfileChildProcessesInfo(userConfiguration.Argument));

        userConfiguration.Argument = arg;
      }
      else
      {
        userConfiguration.Argument = null;
      }

      if (myOverridenControlKind != null)
      {
        // The start flag is true only for Inactive, so Inactive gives StartImmediately true and
        // any other kind gives false.
        SetStartImmediatelyFlag(userConfiguration, myOverridenControlKind == ControlKind.Inactive);
        SetCoreOptions(userConfiguration, myOverridenControlKind.Value, myOverridenRemoteEndpoint);
      }

      if (myChainProfiler != null)
      {
        ((CoreOptions) userConfiguration.CoreOptions).ChainProfiler = myChainProfiler;
      }

      return userConfiguration;
    }

    /// <summary>
    /// Убирает переопределения настроек прежнего запуска
    /// </summary>
    [NotNull]
    public ProfileConfiguration CleanupConfiguration([NotNull] ProfileConfiguration sourceConfiguration,
      [NotNull] ProfileConfiguration previousCleanedConfiguration)
    {
      // Cleanup works on a clone, so sourceConfiguration is left unchanged.
      var resultConfig = sourceConfiguration.Clone();

      CleanupControlKindAndStartImmediately(resultConfig, previousCleanedConfiguration);
      // The argument is restored only when this instance replaced it during the build.
      if (myArgument != null)
      {
        CleanupArguments(resultConfig, previousCleanedConfiguration);
      }

      return resultConfig;
    }
    

    private static void CleanupArguments(ProfileConfiguration resultConfig, ProfileConfiguration prevCleanedConfig)
    {
      var info = GetProfileChildProcessesInfo(resultConfig.Argument);
      // The var pattern always matches, so only the null test decides. A result from one of the
      // four argument kinds is rebuilt as a new StandaloneArgument carrying its flag and scope.
      // Anything else takes the previous cleaned argument.
      if (info.First is var boolValue && boolValue != null)
      {
        resultConfig.Argument = new StandaloneArgument {ProfileChildProcesses = boolValue.Value, Scope = info.Second};
      }
      else
      {
        resultConfig.Argument = prevCleanedConfig.Argument;
      }
    }

    private void CleanupControlKindAndStartImmediately([NotNull] ProfileConfiguration configToCleanup,
      [NotNull] ProfileConfiguration prevCleanedConfig)
    {
      // Without an override, control kind and start flag stay as stored. Otherwise the previous
      // cleaned values are used, and missing CoreOptions there fall back to Inactive with a null
      // endpoint.
      if (myOverridenControlKind.HasValue)
      {
        bool startImmediatelyFlag = GetStartImmediatelyFlag(prevCleanedConfig);

        SetStartImmediatelyFlag(configToCleanup, startImmediatelyFlag);
        SetCoreOptions(
          configToCleanup,
          prevCleanedConfig.CoreOptions?.ControlKind ?? ControlKind.Inactive,
          prevCleanedConfig.CoreOptions?.RemoteEndPoint);
      }
    }

    private static void SetCoreOptions(ProfileConfiguration configuration, ControlKind kind, string remoteEndPoint)
    {
      if (configuration.CoreOptions == null)
      {
        configuration.CoreOptions = new CoreOptions();
      }
      configuration.CoreOptions.ControlKind = kind;
      configuration.CoreOptions.RemoteEndPoint = remoteEndPoint;
    }

    private static void SetStartImmediatelyFlag(ProfileConfiguration configuration, bool prevValue)
    {
      // Only PerformanceInfo and TimelineInfo carry the flag; other info types are left unchanged.
      switch (configuration.Info)
      {
        case PerformanceInfo performanceInfo:
          performanceInfo.StartImmediately = prevValue;
          break;
        case TimelineInfo timelineInfo:
          timelineInfo.StartImmediately = prevValue;
          break;
      }
    }

    private static bool GetStartImmediatelyFlag(ProfileConfiguration previousCleanedConfiguration)
    {
      switch (previousCleanedConfiguration.Info)
      {
        case PerformanceInfo performanceInfo:
          return performanceInfo.StartImmediately;
        case TimelineInfo timelineInfo:
          return timelineInfo.StartImmediately;
      }

      // Info types without the flag default to starting immediately.
      return true;
    }

    private static Pair<bool?, ScopeArgument> GetProfileChildProcessesInfo(IArgument argument)
    {
      switch (argument)
      {
        case StandaloneArgument standaloneArgument:
          return Pair.Of<bool?, ScopeArgument>(standaloneArgument.ProfileChildProcesses, standaloneArgument.Scope);
        case CoreClrArgument coreClrArgument:
          return Pair.Of<bool?, ScopeArgument>(coreClrArgument.ProfileChildProcesses, coreClrArgument.Scope);
        case MonoArgument monoArgument:
          return Pair.Of<bool?, ScopeArgument>(monoArgument.ProfileChildProcesses, monoArgument.Scope);
        case UnityArgument unityArgument:
          return Pair.Of<bool?, ScopeArgument>(unityArgument.ProfileChildProcesses, unityArgument.Scope);
      }

      // A null or unrecognized argument yields a null flag and a null scope.
      return Pair.Of<bool?, ScopeArgument>(null, null);
    }

    private static void SetProfileChildProcessesInfo(IArgument argument, Pair<bool?, ScopeArgument> profileChildProcessInfo)
    {
      switch (argument)
      {
        case StandaloneArgument standaloneArgument:
          // The |= only ever turns the flag on, and a null source flag counts as false.
          standaloneArgument.ProfileChildProcesses |= profileChildProcessInfo.First ?? false;
          standaloneArgument.Scope = profileChildProcessInfo.Second;
          break;
        case CoreClrArgument coreClrArgument:
          coreClrArgument.ProfileChildProcesses |= profileChildProcessInfo.First ?? false;
          coreClrArgument.Scope = profileChildProcessInfo.Second;
          break;
        case MonoArgument monoArgument:
          monoArgument.ProfileChildProcesses |= profileChildProcessInfo.First ?? false;
          monoArgument.Scope = profileChildProcessInfo.Second;
          break;
        case UnityArgument unityArgument:
          unityArgument.ProfileChildProcesses |= profileChildProcessInfo.First ?? false;
          unityArgument.Scope = profileChildProcessInfo.Second;
          break;
      }
    }
  }
}
