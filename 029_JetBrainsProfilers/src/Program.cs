/*
 * Entry point of the standalone dotMemory UI process. Main installs the probing resolver around
 * the Linux setup and Init, so assemblies needed there can come from the extra paths, and removes
 * it before Run. Run parses the command line into two argument sets. If both parse, it builds and
 * runs the component host on the Avalonia Rider engine and supplies both argument objects to
 * components.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Profilers.BuildScript;
using JetBrains.Profilers.Gui;
using JetBrains.Profilers.Launcher;
using JetBrains.Application.Environment;
using JetBrains.Application.Environment.HostParameters;
using JetBrains.Application.I18n;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.Application.BuildScript.Application;
using JetBrains.UI.Avalonia.Ide.Application.Rider;
using static JetBrains.Util.CommandLineMapper.CLI;
using JetBrains.Util.CommandLineMapper.Impl;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Interop;
using JetBrains.Util.Logging;
using JetBrains.Util;
using JetBrains.Util.CommandLineMapper;
using JetBrains.Common.Util;

namespace JetBrains.Profilers;

[UsedImplicitly]
public class Program
{
  [STAThread]
  public static void Main()
  {
    AppDomain.CurrentDomain.AssemblyResolve += RiderPluginAssemblyResolver.Resolve;
    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
    {
      // On Linux, DBusHelper.TryInitialize is called by reflection, public or not, with one null
      // argument. Single throws if no type or more than one type has that name.
      var freedesktop = Assembly.Load("Avalonia.FreeDesktop");
      freedesktop.GetTypes().Single(x => x.Name == "DBusHelper").GetMethod("TryInitialize", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)?.Invoke(null, new object[1]);
    }
    Init();
    AppDomain.CurrentDomain.AssemblyResolve -= RiderPluginAssemblyResolver.Resolve;
    Run();
  }

  /// <summary>
  /// NoInlining keeps Init and Run as separate methods, so what each references is resolved only
  /// when it is called: Init's while the resolver is still installed.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
  [STAThread]
  private static void Init()
  {
    JetThreadApartment.STAThread();
    ClrHelpers.EnableMultithreadedJit();
    if (PlatformUtil.IsRunningOnCore)
    {
      // On .NET Core the code-page encodings are not built in and must be registered before use.
      Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }
    ExternalProcessHelpers.InitOmnipresentLogger();
    ExternalProcessHelpers.InitResolver();
  }

  [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
  [STAThread]
  private static void Run()
  {
    using var lifetime = new TransientLifetime(nameof(Run));
    StandaloneCultureContextComponent.Ensure(lifetime);

    var parser = Parser.UnixStyle(Environment.CommandLine, x =>
    {
      x.TreatUndefinedKeyAsIs();
    });

    var profilerAvaloniaArguments = ExternalProcessHelpers.TryParseArguments<ExternalProcessAvaloniaArguments>(parser);
    var profilerArguments = ExternalProcessHelpers.TryParseArguments<ExternalProcessArguments>(parser);

    // If either argument set fails to parse, the process returns without starting the UI.
    if (profilerAvaloniaArguments == null || profilerArguments == null)
    {
      return;
    }

    var hostInfo = new HostInfo("dotMemory", "", WaveInfo.Current.Number, true);

    // Adds TLS 1.1 and 1.2 to the enabled protocols while keeping any already set.
    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

    // Each CustomComponentHostMixin supplies an argument object through a factory, so components
    // receive the instances parsed above.
    JetHostItems.CreateAndRun(JetHost.New
      .OnAvaloniaRiderEngine<App>(profilerAvaloniaArguments.ForceGpu, Array.Empty<IFilter>())
      .OnPackagesInFlatFolderOfAssembly(Assembly.GetExecutingAssembly(), null as Assembly)
      .Hosted(hostInfo, default(LogSubconfiguration))
      .InEnvironmentZone<IDotMemoryRiderEnvironmentZone>()
      .CustomAdd(new CustomComponentHostMixin(() => profilerAvaloniaArguments))
      .CustomAdd(new CustomComponentHostMixin(() => profilerArguments))
    );
  }
}
