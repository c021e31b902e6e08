/*
 * Starts the DPA backend process. Main attaches a probing-path assembly resolver only while Init
 * sets up threading, encodings, logging and resolution, then hands off to Run. Run parses the
 * command line and returns 0 at once if no backend arguments are found. Otherwise it creates a
 * lifetime that bounds the whole session, optionally initializes Avalonia, builds and runs the
 * backend shell scope, and returns 1 if anything throws.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using JetBrains.Annotations;
using JetBrains.Application.Hosting;
using JetBrains.Application.I18n;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Tasks;
using JetBrains.DPA.Protocol.Backend.Assembler;
using JetBrains.Diagnostics;
using JetBrains.Diagnostics.IO;
using JetBrains.Lifetimes;
using JetBrains.UI.Avalonia;
using JetBrains.Util;
using JetBrains.Util.CommandLineMapper;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Interop;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend
{
  public class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      // Bootstrap loading of our assemblies placed in Plugins directory (we have it in backend's probing paths too)
      AppDomain.CurrentDomain.AssemblyResolve += RiderPluginAssemblyResolver.Resolve;
      // Init's NoInlining attribute stops its body from being compiled into Main, so the assembly
      // loads it triggers happen during this call, while the resolver is attached.
      Init();
      // The resolver is detached before Run, so assemblies Run loads for the first time are not
      // looked up through these probing paths.
      AppDomain.CurrentDomain.AssemblyResolve -= RiderPluginAssemblyResolver.Resolve;
      return Run(args);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
    [STAThread]
    private static void Init()
    {
      JetThreadApartment.STAThread();
      DataProviders.Init();
    
      ClrHelpers.EnableMultithreadedJit();

      // .NET Core has no built-in code-page encodings, so the provider is registered only there.
      if (PlatformUtil.IsRunningOnCore)
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

      ExternalProcessHelpers.InitLogger();
      ExternalProcessHelpers.InitResolver();
    }
    
    [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
    [STAThread]
    public static int Run(string[] args)
    {
      // The full process command line is parsed rather than args. Undefined keys are kept as-is,
      // so options meant for other subsystems do not make parsing throw.
      var parser = CLI.Parser.UnixStyle(Environment.CommandLine, x =>
        {
          // We'll send some command line to .NET subsystem; e.g. --dev-mode=attachDebuger
          // Prevent their exceptions, as we don't strictly verify arguments
          x.TreatUndefinedKeyAsIs();
        });
    
      var backendParams = ExternalProcessHelpers.TryParseArguments<ExternalProcessArguments>(parser);
      var avaloniaArguments = ExternalProcessHelpers.TryParseArguments<ExternalProcessAvaloniaArguments>(parser);
    
      // Without backend arguments the process exits with 0 and starts nothing, even if Avalonia
      // arguments were parsed.
      if (backendParams is null)
        return 0;
    
    #pragma warning disable SYSLIB0014
      // The flags are ORed in, so protocols that are already enabled stay enabled.
      ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 |
                                              SecurityProtocolType.Tls12; // Required for dark theme update dialog
    #pragma warning restore SYSLIB0014
      try
      {
        // Disposing this lifetime when the try block ends terminates everything bound to it,
        // including the shell scope built below.
        using var lifetimeDefinition = new TransientLifetime("Run");
        var current = FileSystemUtil.GetCurrentDirectory();
        var commandLine = new HostCommandLine(current, args, Environment.CommandLine);
    
        var commandLineCopy = new ProductCommandLine(lifetimeDefinition, commandLine, "DPA", true);
    
        StandaloneCultureContextComponent.Ensure(lifetimeDefinition);
    
        if(avaloniaArguments != null)
        {
          AvaloniaInitializer.Initialize("JetBrains.DPA.Protocol.Backend");  
        }
        
        var startup = new DpaBackendShellScope(lifetimeDefinition, commandLine, commandLineCopy, backendParams, avaloniaArguments);
        startup.BuildAndRun();
        
        Logger.LogMessage(LoggingLevel.VERBOSE, "Exit");
        return 0;
      }
      catch (Exception ex)
      {
        // Any failure during startup or run is logged and becomes exit code 1.
        Logger.LogException(ex);
        return 1;
      }
    }
  }
}
