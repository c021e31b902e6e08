/*
 * Drives the Windows runtime debugger session against hand-built fakes of the runtime's COM-style
 * objects. The fakes cover app domains, assemblies, enumerators, a process, and modules backed by
 * real assembly files on disk. Each test builds a container and begins a session with
 * WorkerModules registered, so no external symbols are found. It then resolves the session parts
 * it exercises: dump loading, breaking, per-domain module tracking, mapping tasks to domains,
 * method breakpoints and de-optimization on step into. Module metadata comes from the file because
 * GetMetaDataInterface fails. Functions are fakes that record their de-optimization in their
 * module's DeOptimized list, and the step test reads that list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.ModuleSymbols.External;
using Mono.Debugging.Win32.CorAppDomainsInfo;
using Mono.Debugging.Win32.TasksView;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Win32.Utils;
using System.Runtime.InteropServices;
using Microsoft.Diagnostics.Runtime;

namespace Mono.Debugging.Win32.Tests
{
  public class AppDomainsTests
  {
    /// <summary>What the runtime reports of a module: its file, and no metadata in memory (so it is read from the file).</summary>
    private sealed record Module(string Path, ICorDebugAssembly Assembly) : ICorDebugModule
    {
      /// <summary>
      /// Follows the size-then-copy pattern of the runtime's string getters. pcchName always
      /// reports the length including the terminating null, and characters are copied only when a
      /// buffer is given. The copy writes Path.Length + 1 characters, so any buffer passed must
      /// hold that many.
      /// </summary>
      public int GetName(uint cchName, out uint pcchName, char[] szName)
      {
        pcchName = (uint) Path.Length + 1;
        if (szName != null)
          (Path + "\0").CopyTo(0, szName, 0, Path.Length + 1);
        return 0;
      }

      /// <summary>
      /// Every module reports token 1.
      /// </summary>
      public int GetToken(out uint token) { token = 1; return 0; }
      public int GetAssembly(out ICorDebugAssembly assembly) { assembly = Assembly; return 0; }
      /// <summary>
      /// Fails with no metadata object, so nothing is taken from memory.
      /// </summary>
      public int GetMetaDataInterface(ref Guid riid, out object metadata) { metadata = null; return unchecked((int) 0x80004002); }
      /// <summary>The module's functions, each made on the first ask; they turn their optimizations off into <see cref="DeOptimized"/>.</summary>
      public List<uint> DeOptimized { get; } = new();
      /// <summary>The methods that have no IL, as abstract ones.</summary>
      public uint[] WithoutIl { get; init; } = Array.Empty<uint>();

      /// <summary>
      /// Makes a new fake function on each call, but all of them share this module's DeOptimized
      /// list, so a token stays de-optimized across asks. Tokens listed in WithoutIl get null IL,
      /// which makes their GetILCode fail.
      /// </summary>
      public int GetFunctionFromToken(uint methodDef, out ICorDebugFunction function)
      {
        function = Function(methodDef, WithoutIl.Contains(methodDef) ? null : Array.Empty<byte>(), DeOptimized);
        return 0;
      }
      /// <summary>
      /// Classes and the base address are not available: both calls return a failing code.
      /// </summary>
      public int GetClassFromToken(uint typeDef, out ICorDebugClass corClass) { corClass = null; return -1; }
      public int GetBaseAddress(out ulong address) { address = 0; return -1; }
    }

    private sealed class Assembly(ICorDebugAppDomain domain) : ICorDebugAssembly
    {
      public int GetAppDomain(out ICorDebugAppDomain appDomain) { appDomain = domain; return 0; }
      /// <summary>
      /// Every assembly is named "A", with the same size-then-copy pattern as Module.GetName.
      /// </summary>
      public int GetName(uint cchName, out uint pcchName, char[] szName)
      {
        pcchName = 2;
        if (szName != null)
          "A\0".CopyTo(0, szName, 0, 2);
        return 0;
      }

      /// <summary>
      /// Set after construction, because a module needs its assembly first. Each EnumerateModules
      /// call gives a fresh enumerator over the array as it is at that moment.
      /// </summary>
      public ICorDebugModule[] Modules = Array.Empty<ICorDebugModule>();
      public int EnumerateModules(out ICorDebugModuleEnum modules) { modules = new Items(Modules); return 0; }
    }

    private sealed class Domain(uint id, string name) : ICorDebugAppDomain
    {
      public int GetID(out uint domainId) { domainId = id; return 0; }
      /// <summary>
      /// Filled after construction, like Assembly.Modules; each enumeration starts over the current
      /// array.
      /// </summary>
      public ICorDebugAssembly[] Assemblies = Array.Empty<ICorDebugAssembly>();
      public int EnumerateAssemblies(out ICorDebugAssemblyEnum assemblies) { assemblies = new Items(Assemblies); return 0; }

      /// <summary>
      /// Same size-then-copy pattern; the name is the one given at construction.
      /// </summary>
      public int GetName(uint cchName, out uint pcchName, char[] szName)
      {
        pcchName = (uint) name.Length + 1;
        if (szName != null)
          (name + "\0").CopyTo(0, szName, 0, name.Length + 1);
        return 0;
      }
    }

    /// <summary>The worker's side of the modules: it finds no symbols elsewhere.</summary>
    private sealed class WorkerModules : IBackendModulesManager, ITypeDebugInfoProvider, IExpressionRangeProvider, ISourceHashCheckerProvider
    {
      /// <summary>
      /// Every notification is ignored.
      /// </summary>
      public void SubscribeToSymbolsLoad(IModuleInfo moduleInfo, Action<FileSystemPath> processor) { }
      public void ModuleCreated(IModuleInfo moduleInfo) { }
      /// <summary>
      /// Every symbol request by version id fails as not found, so any symbols that load in these
      /// tests do not come from here.
      /// </summary>
      public OneOf<FileSystemPath, SymbolsLoadingFailureReason> LoadSymbols(Guid mvid, bool shouldDownloadPdb) => SymbolsLoadingFailureReason.SymbolsNotFound;
      public void SymbolsAddedForModule(IModuleInfo moduleInfo, FileSystemPath pathToSymbols) { }
    }

    /// <summary>A function whose IL is <paramref name="il"/> (none when null) and whose optimizations, once turned off, are listed in <paramref name="deOptimized"/>.</summary>
    private static ICorDebugFunction Function(uint token, byte[] il, List<uint> deOptimized)
    {
      // The code fake answers GetSize and GetCode from il. In GetCode, argument 3 is the caller's
      // buffer and argument 4 the count written.
      var code = CorCallTests.Fake.Of<ICorDebugCode>((name, args) =>
      {
        if (name == nameof(ICorDebugCode.GetSize)) args[0] = (uint) il.Length;
        if (name == nameof(ICorDebugCode.GetCode)) { il.CopyTo((byte[]) args[3], 0); args[4] = (uint) il.Length; }
        // Breakpoints created on this code report themselves inactive, since IsActive puts out 0.
        if (name == nameof(ICorDebugCode.CreateBreakpoint))
          args[1] = CorCallTests.Fake.Of<ICorDebugFunctionBreakpoint>((breakpointCall, breakpointArgs) =>
          {
            if (breakpointCall == nameof(ICorDebugFunctionBreakpoint.IsActive)) breakpointArgs[0] = 0;
            return 0;
          });
        return 0;
      });
      return CorCallTests.Fake.Of<IDeOptimizableFunction>((name, args) =>
      {
        if (name == nameof(ICorDebugFunction.GetILCode))
        {
          // Without IL, GetILCode fails with E_FAIL before the code object is handed out, so the
          // code fake never reads a null il.
          if (il == null) return (int) JetBrains.Interop.WinApi.HResults.E_FAIL;
          args[0] = code;
        }
        // The answer comes from the shared list, so a function made again for the same token still
        // reads as de-optimized after DisableOptimizations.
        if (name == nameof(ICorDebugFunction5.AreOptimizationsDisabled)) args[0] = deOptimized.Contains(token);
        if (name == nameof(ICorDebugFunction5.DisableOptimizations)) deOptimized.Add(token);
        return 0;
      });
    }

    /// <summary>
    /// Joins both interfaces so that one DispatchProxy, which is built for a single interface type,
    /// answers the function calls and the optimization controls.
    /// </summary>
    public interface IDeOptimizableFunction : ICorDebugFunction, ICorDebugFunction5
    {
    }

    /// <summary>
    /// Begins a generic CoreCLR session. WorkerModules is registered under all of its interfaces,
    /// and one external symbols provider is kept per lifetime scope.
    /// </summary>
    private static ILifetimeScope BeginSession(IContainer container) =>
      SessionSetUp.BeginSession(container, GenericCoreClrDebuggerType.Instance, b =>
      {
        b.RegisterType<WorkerModules>().AsImplementedInterfaces();
        b.RegisterType<ModulesExternalSymbolsProvider>().As<IModulesExternalSymbolsProvider>().InstancePerLifetimeScope();
      });

    /// <summary>The runtime's enumeration of the items, as many at a time as asked for.</summary>
    internal sealed class Items(params object[] items) : ICorDebugAppDomainEnum, ICorDebugAssemblyEnum, ICorDebugModuleEnum, ICorDebugThreadEnum
    {
      /// <summary>
      /// Index of the next item to hand out. It only grows, so each Items instance enumerates once.
      /// </summary>
      private int myNext;

      private int Next<T>(uint count, T[] values, out uint fetched)
      {
        // Hands out at most count items and fewer near the end. For example, with 3 items and
        // count 2, the first call fetches 2, the second 1, and later calls 0. Array.Copy casts
        // each item to T, so the items must all be of the asked interface.
        fetched = (uint) Math.Min(count, items.Length - myNext);
        Array.Copy(items, myNext, values, 0, fetched);
        myNext += (int) fetched;
        return 0;
      }

      /// <summary>
      /// Each enumerator interface's Next goes through the one generic copy.
      /// </summary>
      public int Next(uint count, ICorDebugAppDomain[] values, out uint fetched) => Next<ICorDebugAppDomain>(count, values, out fetched);
      public int Next(uint count, ICorDebugAssembly[] values, out uint fetched) => Next<ICorDebugAssembly>(count, values, out fetched);
      public int Next(uint count, ICorDebugModule[] values, out uint fetched) => Next<ICorDebugModule>(count, values, out fetched);
      public int Next(uint count, ICorDebugThread[] values, out uint fetched) => Next<ICorDebugThread>(count, values, out fetched);
    }

    /// <summary>A process as the runtime gives it: its domains and threads.</summary>
    internal sealed class DumpProcess(ICorDebugAppDomain[] domains, params ICorDebugThread[] threads) : ICorDebugProcess
    {
      /// <summary>
      /// Each enumeration gets a fresh Items, so domains and threads can be listed again from the
      /// start.
      /// </summary>
      public int EnumerateAppDomains(out ICorDebugAppDomainEnum appDomains) { appDomains = new Items(domains); return 0; }
      public int EnumerateThreads(out ICorDebugThreadEnum threadEnum) { threadEnum = new Items(threads); return 0; }
      /// <summary>
      /// Process id 42 is the same one DumpReader reports.
      /// </summary>
      public int GetID(out uint id) { id = 42; return 0; }
      /// <summary>
      /// The remaining calls throw NotSupportedException, so any use of them by the dump loading
      /// would surface as a failure.
      /// </summary>
      public int HasQueuedCallbacks(ICorDebugThread thread, out int queued) => throw new NotSupportedException();
      public int ReadMemory(ulong address, uint size, byte[] buffer, out IntPtr read) => throw new NotSupportedException();
      public int ReadMemory(ulong address, uint size, IntPtr buffer, out IntPtr read) => throw new NotSupportedException();
      public int WriteMemory(ulong address, uint size, byte[] buffer, out IntPtr written) => throw new NotSupportedException();
      public int Stop(uint timeout) => throw new NotSupportedException();
      public int Continue(int isOutOfBand) => throw new NotSupportedException();
      public int IsRunning(out int running) => throw new NotSupportedException();
      public int SetAllThreadsDebugState(CorDebugThreadState state, ICorDebugThread exceptThisThread) => throw new NotSupportedException();
      public int EnableLogMessages(int onOff) => throw new NotSupportedException();
      public int Terminate(uint exitCode) => throw new NotSupportedException();
    }

    /// <summary>What ClrMD reads of the dump: here only its name and process id.</summary>
    private sealed class DumpReader : IDataReader
    {
      /// <summary>
      /// The display name and process id 42 match DumpProcess. The platform, architecture and
      /// pointer size describe a 64-bit Linux target, and every memory or module read throws.
      /// </summary>
      public string DisplayName => "test.dmp";
      public int ProcessId => 42;
      public bool IsThreadSafe => true;
      public OSPlatform TargetPlatform => OSPlatform.Linux;
      public Architecture Architecture => Architecture.X64;
      public int PointerSize => 8;
      public IEnumerable<ModuleInfo> EnumerateModules() => throw new NotSupportedException();
      public bool GetThreadContext(uint threadID, uint contextFlags, Span<byte> context) => throw new NotSupportedException();
      public void FlushCachedData() { }
      public int Read(ulong address, Span<byte> buffer) => throw new NotSupportedException();
      public bool Read<T>(ulong address, out T value) where T : unmanaged => throw new NotSupportedException();
      public T Read<T>(ulong address) where T : unmanaged => throw new NotSupportedException();
      public bool ReadPointer(ulong address, out ulong value) => throw new NotSupportedException();
      public ulong ReadPointer(ulong address) => throw new NotSupportedException();
    }

    [Fact]
    public void ADumpsDomainsAssembliesAndModulesLoadIntoTheSessionWhichThenStops()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = BeginSession(container);
      var corSession = session.Resolve<CorDebuggerSession>();
      // Symbols are read as portable PDBs; the test expects the module's symbols to be loaded
      // afterwards.
      corSession.SymbolReaderFactory = new Debugger.Common.SymReaders.PortablePdbSymbolReaderFactory();
      var domain = new Domain(1, "dump");
      var assembly = new Assembly(domain);
      var module = new Module(typeof(AppDomainsTests).Assembly.Location, assembly);
      // The graph is closed only now: the domain lists the assembly, and the assembly lists the
      // module that already points back to it.
      domain.Assemblies = new ICorDebugAssembly[] { assembly };
      assembly.Modules = new ICorDebugModule[] { module };
      Mono.Debugging.Client.Events.TargetEventArgs stop = null;
      // Keeps the last target event so the stop can be checked.
      corSession.TargetEvent += (_, e) => stop = e;

      // The process has the one domain and no threads. The test expects the domain to be
      // registered by name, the module's symbols loaded, and a TargetStopped event raised.
      new DumpProcess([domain]).InitDumpDebugSession(corSession, new DumpReader());

      Assert.Equal("dump", corSession.AppDomainsManager.GetAppDomainInfoById(1).Name);
      Assert.True(corSession.AppDomainsManager.TryGetModuleInfo(module).Symbols.GetInternalSymbolsInfo().AreLoaded);
      Assert.Equal(Mono.Debugging.Client.Events.TargetEventType.TargetStopped, stop.Type);
    }

    [Fact]
    public void AUserBreakStopsTheSessionWithAPlainStop()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = BeginSession(container);
      var corSession = session.Resolve<CorDebuggerSession>();
      Mono.Debugging.Client.Events.TargetEventArgs stop = null;
      corSession.TargetEvent += (_, e) => stop = e;
      var thread = CorCallTests.Fake.Of<ICorDebugThread>((name, args) =>
      {
        // The thread answers GetID with 1; every other call puts out nothing and succeeds.
        if (name == nameof(ICorDebugThread.GetID)) args[0] = 1u;
        return 0;
      });

      // Delivered as the runtime's break callback for that thread.
      session.Resolve<RuntimeEventProcessing.CorRuntimeEventProcessor>().OnBreak(new JetBrains.Debugger.CorApi.ComInterop.Eventing.CorThreadEventArgs { Thread = thread });

      Assert.Equal(Mono.Debugging.Client.Events.TargetEventType.TargetStopped, stop.Type);
    }

    [Fact]
    public void ModulesAreKeptPerDomainAndFoundByTheirVersionId()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = BeginSession(container);
      var manager = session.Resolve<CorDebuggerSession>().AppDomainsManager;
      var first = new Domain(1, "first");
      var second = new Domain(2, "second");
      // The same core library file is loaded into both domains, which gives two module infos with
      // one version id.
      var coreLibrary = typeof(object).Assembly.Location;

      // Each module sits in a fresh assembly of its domain; the manager keys module infos on the
      // module objects.
      var coreInFirst = manager.GetOrCreateModuleInfo(new Module(coreLibrary, new Assembly(first)));
      var coreInSecond = manager.GetOrCreateModuleInfo(new Module(coreLibrary, new Assembly(second)));
      var own = manager.GetOrCreateModuleInfo(new Module(typeof(AppDomainsTests).Assembly.Location, new Assembly(first)));

      // Each domain records its own core library module info.
      Assert.Same(coreInFirst, manager.GetAppDomainInfoById(1).CorLib);
      Assert.Same(coreInSecond, manager.GetAppDomainInfoById(2).CorLib);
      Assert.Equal("second", manager.GetAppDomainInfoById(2).Name);
      Assert.False(own.IsCorLib);
      Assert.Equal(new[] { coreInFirst, own }.ToHashSet(), manager.GetAppDomainInfoById(1).GetAllModules().ToHashSet());
      // The same file in two domains is one version id; another file is another.
      Assert.NotEqual(Guid.Empty, coreInFirst.Mvid);
      Assert.Equal(new[] { coreInFirst, coreInSecond }.ToHashSet(), manager.GetModulesForMvid(coreInFirst.Mvid).ToHashSet());
      Assert.Equal(new[] { own }, manager.GetModulesForMvid(own.Mvid));
      Assert.Same(own, manager.TryGetModuleInfo(own.Module));
      // Removing the first domain drops its modules, so its own module is no longer found.
      Assert.True(manager.RemoveAppDomianInfo(first));
      Assert.Null(manager.TryGetModuleInfo(own.Module));
    }

    /// <summary>A class of a module, as the runtime type of a value.</summary>
    private sealed class Class(ICorDebugModule module) : ICorDebugType, ICorDebugClass
    {
      public int GetType(out CorElementType type) { type = CorElementType.CLASS; return 0; }
      /// <summary>
      /// The type is its own class, so going from a value's type to its class, its module, its
      /// assembly and then its domain ends at the domain given to the module.
      /// </summary>
      public int GetClass(out ICorDebugClass corClass) { corClass = this; return 0; }
      public int GetModule(out ICorDebugModule classModule) { classModule = module; return 0; }
      public int GetToken(out uint token) => throw new NotSupportedException();
      public int GetFirstTypeParameter(out ICorDebugType type) => throw new NotSupportedException();
      public int EnumerateTypeParameters(out ICorDebugTypeEnum types) => throw new NotSupportedException();
      public int GetRank(out uint rank) => throw new NotSupportedException();
      public int GetBase(out ICorDebugType type) => throw new NotSupportedException();
      public int GetStaticFieldValue(uint fieldDef, ICorDebugFrame frame, out ICorDebugValue value) => throw new NotSupportedException();
    }

    [Fact]
    public void ATaskOfADomainWithoutIdIsTakenToBeInTheOnlyDomainWithAnId()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = BeginSession(container);
      var corSession = session.Resolve<CorDebuggerSession>();
      var manager = corSession.AppDomainsManager;
      var taskIds = new CorTaskIdManager(corSession, null, manager, null, null);
      // GetAppDomainId is private, so it is reached through reflection.
      var getAppDomainId = typeof(CorTaskIdManager).GetMethod("GetAppDomainId", BindingFlags.NonPublic | BindingFlags.Instance);
      // Builds a task value whose runtime type is a class in a task.dll module of the given
      // domain, and returns the domain id found for it.
      ulong DomainIdOfTaskIn(Domain domain) => (ulong) getAppDomainId.Invoke(taskIds, new object[]
      {
        new TaskDecorator<ICorValue>(new CorObjectValueRole(null, new CorReifiedType(null, new Class(new Module("task.dll", new Assembly(domain))), null, null, null, null), null, null, null), null)
      });
      // A domain reporting id 0 is the domain without id. It is registered along with domain 1, so
      // the manager knows exactly one domain with a nonzero id.
      var withoutId = new Domain(0, "without id");
      manager.GetOrCreateAppDomainInfo(withoutId);
      manager.GetOrCreateAppDomainInfo(new Domain(1, "first"));

      // A domain with its own id gives that id, even though the manager has never seen domain 3.
      Assert.Equal(3ul, DomainIdOfTaskIn(new Domain(3, "own")));
      // For the id-less domain, 1 is the only registered nonzero id, so it is chosen.
      Assert.Equal(1ul, DomainIdOfTaskIn(withoutId));
      // With two domains to choose from, none is guessed.
      manager.GetOrCreateAppDomainInfo(new Domain(2, "second"));
      Assert.Equal(0ul, DomainIdOfTaskIn(withoutId));
    }

    /// <summary>The statement a step into starts from: calls into the core library, named through its reference facade.</summary>
    private static string Statement(string text) => string.Concat(text, text).Trim().ToUpperInvariant().ToLowerInvariant();

    /// <summary>
    /// Token of string's parameterless method of that name, as read by reflection from the core
    /// library. The step test compares these with the tokens its core library module records.
    /// </summary>
    private static uint Token(string name) => (uint) typeof(string).GetMethod(name, Type.EmptyTypes).MetadataToken;

    /// <summary>Steps into <see cref="Statement"/> from just after its first call; gives the core library's functions de-optimized.</summary>
    private static List<uint> StepInto()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = BeginSession(container);
      var options = session.Resolve<DebuggerSessionOptions>();
      // Turns on both external source debugging and de-optimization on step in. The step below
      // expects calls into the core library to be de-optimized.
      options.EnableExternalSourceDebug = options.DeOptimizeMethodsOnStepInAndMethodsWithBreakpoints = true;
      var corSession = session.Resolve<CorDebuggerSession>();
      var domain = new Domain(1, "domain");
      var coreLibrary = new Module(typeof(object).Assembly.Location, new Assembly(domain));
      var own = new Module(typeof(AppDomainsTests).Assembly.Location, new Assembly(domain));
      // Registers the core library, this test assembly, and System.Runtime.dll from the core
      // library's directory. System.Runtime.dll is the reference facade through which Statement
      // names the core library's methods.
      foreach (var module in new[] { coreLibrary, own, new Module(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(coreLibrary.Path), "System.Runtime.dll"), new Assembly(domain)) })
        corSession.AppDomainsManager.GetOrCreateModuleInfo(module);
      var statement = typeof(AppDomainsTests).GetMethod(nameof(Statement), BindingFlags.NonPublic | BindingFlags.Static);
      // Statement's real IL serves as the code of the method being stepped.
      var il = statement.GetMethodBody().GetILAsByteArray();
      // The thread runs in the domain.
      var corThread = CorCallTests.Fake.Of<ICorDebugThread>((_, args) =>
      {
        // Every call puts the domain into the first out argument, whatever member is asked.
        args[0] = domain;
        return 0;
      });
      // The thread reports id 1 and hands out the runtime thread for every other member.
      var thread = CorCallTests.Fake.Of<Threads.ICorThread>((name, _) => name == "get_ThreadId" ? 1u : corThread);
      // The start offset is the first byte 0x28, the call opcode, plus 5 for that opcode and its
      // four-byte token. The step therefore starts just after the Concat call, and the step range
      // covers the whole method.
      var context = new Steppers.Impl.CorStepContext(corSession, thread, null, null, null, Function((uint) statement.MetadataToken, il, own.DeOptimized),
        own, null, (uint) statement.MetadataToken, (uint) Array.IndexOf(il, (byte) 0x28) + 5, new COR_DEBUG_STEP_RANGE { startOffset = 0, endOffset = (uint) il.Length });

      // Only the listener's preparation for the step is run; no stepping takes place.
      session.Resolve<Steppers.Impl.DeOptimizeCallingMethodStepListener>().BeforeStepInto(context);
      // Functions asked from the core library module record their de-optimization in this list, so
      // its tokens are the result.
      return coreLibrary.DeOptimized;
    }

    /// <summary>
    /// Two overloads share the name Area. The parameterless one is abstract and is marked as having
    /// no IL; the other takes one argument and has IL.
    /// </summary>
    private abstract class Shape
    {
      public abstract double Area();
      public double Area(double scale) => Area() * scale;
    }

    [Fact]
    public void AMethodBreakpointBindsEachOverloadThatTakesOneThoughAnotherHasNoIl()
    {
      using var container = SessionSetUp.BuildContainer();
      using var session = BeginSession(container);
      var corSession = session.Resolve<CorDebuggerSession>();
      // Only the abstract overload's token is listed as having no IL.
      var abstractArea = (uint) typeof(Shape).GetMethod(nameof(Shape.Area), Type.EmptyTypes).MetadataToken;
      corSession.AppDomainsManager.GetOrCreateModuleInfo(
        new Module(typeof(AppDomainsTests).Assembly.Location, new Assembly(new Domain(1, "domain"))) { WithoutIl = new[] { abstractArea } });

      // A breakpoint set by type full name and method name. The test expects one binding and a
      // Bound status, so the overload without IL neither binds nor stops the breakpoint from being
      // bound.
      var info = session.Resolve<Breakpoints.CorBreakpointsManager>()
        .Add(new Mono.Debugging.Client.MethodBreakpoint(JetBrains.Lifetimes.Lifetime.Eternal, typeof(Shape).FullName, nameof(Shape.Area)));

      Assert.Single(info.BindingBreakEvents);
      Assert.Equal(Mono.Debugging.Client.BreakEventStatus.Bound, info.Status);
    }

    [Fact]
    public void AStepIntoDeOptimizesTheFirstTwoCallsFromTheCurrentOffset()
    {
      // After Concat, the next two calls are Trim and then ToUpperInvariant, in that order.
      // ToLowerInvariant, the third call, is not expected in the list.
      Assert.Equal(new[] { Token(nameof(string.Trim)), Token(nameof(string.ToUpperInvariant)) }, StepInto());
    }
  }
}
