/*
 * Checks that the task-wait processor accepts Task.InternalWait as the wait frame on a .NET Core
 * 2.1 debuggee. The session fixes the runtime at 2.1, and its metadata storage reads this
 * process's core library for every module. COM interfaces answer with tokens taken from
 * reflection, so the frame's function resolves against real metadata.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Debugee;
using Mono.Debugging.Tools;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.RazorPathResolution;
using Mono.Debugging.Win32.TasksView.FramesProcessing;

namespace Mono.Debugging.Win32.Tests
{
  public class TaskWaitTests
  {
    /// <summary>A .NET Core 2.1 debuggee.</summary>
    private class Core21 : DebugeeRuntime, IDotNetCoreDebugeeRuntime
    {
      private static readonly Version ourVersion = new(2, 1);
      protected override DebugeeRuntimeFlavour GetFlavour() => DebugeeRuntimeFlavour.DotNetCore;
      public Version GetVersion() => ourVersion;
      /// <summary>
      /// Both checks compare against the fixed 2.1 version and answer only Yes or No.
      /// </summary>
      public TriState IsVersionAtLeast(int majorVersion, int? minorVersion = null) => ourVersion.AtLeast(majorVersion, minorVersion) ? TriState.Yes : TriState.No;
      public TriState IsVersionUpTo(int majorVersion, int? minorVersion = null) => ourVersion.UpTo(majorVersion, minorVersion) ? TriState.Yes : TriState.No;
    }

    private class Core21Session() : GenericCoreClrDebuggerSession(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger<TaskWaitTests>(),
      new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(), null, null, null, new RazorFilePathResolverManager(), null)
    {
      protected override DebugeeRuntime CalculateDebugeeRuntime() => new Core21();
    }

    /// <summary>The debuggee's core library, read from this process's own.</summary>
    private class CoreLibrary : IMetadataStorage<ICorDebugModule>
    {
      private readonly IMetadataAssembly myAssembly;
      public CoreLibrary() => myAssembly = MetadataLoader.TryLoadFrom(VirtualFileSystemPath.Parse(typeof(object).Assembly.Location, InteractionContext.SolutionContext));
      public MetadataLoader MetadataLoader { get; } = new(Array.Empty<VirtualFileSystemPath>());
      /// <summary>
      /// Every module maps to the one loaded assembly, so any token resolves in the core library.
      /// </summary>
      public DebuggerModuleMetadata GetModuleMetadata(ICorDebugModule module) => new(myAssembly, null, true, myAssembly.Location, null);
      public void ClearMetadataForModule(ICorDebugModule module) { }
    }

    [Fact]
    public void OnCore2TheWaitFrameIsTaskInternalWait()
    {
      var session = new Core21Session { MetadataStorage = new CoreLibrary() };
      var wait = typeof(Task).GetMethod("InternalWait", BindingFlags.Instance | BindingFlags.NonPublic);
      var corClass = CorCallTests.Fake.Of<ICorDebugClass>((_, args) => { args[0] = (uint) typeof(Task).MetadataToken; return 0; });
      var function = CorCallTests.Fake.Of<ICorDebugFunction>((name, args) =>
      {
        // Out arguments carry InternalWait's token and the Task class, and 0 reports success.
        if (name == nameof(ICorDebugFunction.GetToken)) args[0] = (uint) wait.MetadataToken;
        if (name == nameof(ICorDebugFunction.GetClass)) args[0] = corClass;
        return 0;
      });
      var corFrame = CorCallTests.Fake.Of<ICorFrame>((name, _) => name == nameof(ICorFrame.GetFunctionSafe) ? function : null);
      var frame = CorCallTests.Fake.Of<IStackFrame<ICorFrame>>((name, _) => name == "get_Frame" ? corFrame : null);

      // The frame answers nothing but its function, so applicability rests on that function
      // resolving to Task.InternalWait.
      Assert.True(new CorTaskWaitProcessor(session).IsApplicable(frame, null));
    }
  }
}
