/*
 * Starts a WinForms designer process. Main sets visual styles, text rendering, DPI mode and
 * attribute fixes, hooks assembly resolution, creates the assembly loader, turns on the
 * BinaryFormatter switch and the STA apartment, then starts WinFormsDesignerEndPoint with a pipe
 * handle and an optional mutex name from the command line. Assembly resolution checks a cache
 * first. Until the loader exists, it probes for a DLL beside this assembly, and after that it
 * defers to the loader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Utils;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Attributes;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;


namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core
{
  using Application = System.Windows.Forms.Application;

  public static class DesignerNativeCalls
  {
    // ReSharper disable once InconsistentNaming
    public static IntPtr VK_F4 = (IntPtr) 115;
  }

  public static class EntryPoint
  {
    [STAThread]
    public static int Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      Application.SetHighDpiMode(HighDpiMode.SystemAware);
      FixNetCoreTypeAttributes.Initialize();
      // The handler is attached before the loader is assigned, so any resolve raised in between
      // falls back to the folder probe.
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;

      var logger = Logger.GetLogger("EntryPoint");

      myAssemblyLoader = new WinFormsDesignerAssemblyLoader(logger);
      AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
      JetThreadApartment.STAThread();

      var args = Environment.GetCommandLineArgs();
      // args[0] is the executable path, so two entries mean pipe handle only and three mean pipe
      // handle plus mutex name; any other count exits with 1.
      if (args.Length < 2 || args.Length > 3)
      {
        Console.WriteLine("wrong args count");
        return 1;
      }

      var pipeHandle = args[1];
      var mutexName = string.Empty;

      if (args.Length > 2)
        mutexName = args[2];

      // A failure to start is only logged, and the process still returns 0.
      try
      {
        new WinFormsDesignerEndPoint(myAssemblyLoader).Start(pipeHandle, mutexName);
      }
      catch (Exception e)
      {
        logger.Warn(e, "Unable to start  'WinFormsDesignerEndPoint'");
      }

      return 0;
    }

    private static Assembly CurrentDomainOnAssemblyResolve(object? sender, ResolveEventArgs args)
    {
      // Cache keyed by the full requested name; it is filled only by the folder-probe branch.
      if (myLoadedAssemblies.TryGetValue(args.Name, out var loadedAssembly))
        return loadedAssembly;

      if (myAssemblyLoader == null)
      {
        var assemblyName = AssemblyNameExtensions.ParseAssemblyName(args.Name)?.Name;
        if (assemblyName == null) return default;
        var dllFolder = Path.GetDirectoryName(typeof(EntryPoint).Assembly.Location);
        if (dllFolder == null) return default;
        var dllPath = Path.Combine(dllFolder, assemblyName + ".dll");

        if (File.Exists(dllPath))
          loadedAssembly = Assembly.LoadFile(dllPath);

        // A missing file caches null as well, so later requests for that name return null at once
        // without probing again.
        myLoadedAssemblies[args.Name] = loadedAssembly;
        return loadedAssembly;
      }


      return myAssemblyLoader.GetAssemblyByName(args.Name);
    }

    private static readonly Dictionary<string, Assembly> myLoadedAssemblies = new();
    private static IAssemblyLoader? myAssemblyLoader;
  }
}
