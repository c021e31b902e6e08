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

namespace Mono.Debugging.Win32.Tests
{
  public class AppDomainsTests
  {
    /// <summary>What the runtime reports of a module: its file, and no metadata in memory (so it is read from the file).</summary>
    private sealed record Module(string Path, ICorDebugAssembly Assembly) : ICorDebugModule
    {
      public int GetName(uint cchName, out uint pcchName, char[] szName)
      {
        pcchName = (uint) Path.Length + 1;
        if (szName != null)
          (Path + "\0").CopyTo(0, szName, 0, Path.Length + 1);
        return 0;
      }

      public int GetToken(out uint token) { token = 1; return 0; }
      public int GetAssembly(out ICorDebugAssembly assembly) { assembly = Assembly; return 0; }
      public int GetMetaDataInterface(ref Guid riid, out object metadata) { metadata = null; return unchecked((int) 0x80004002); }
      public int GetFunctionFromToken(uint methodDef, out ICorDebugFunction function) { function = null; return -1; }
      public int GetClassFromToken(uint typeDef, out ICorDebugClass corClass) { corClass = null; return -1; }
      public int GetBaseAddress(out ulong address) { address = 0; return -1; }
    }

    private sealed class Assembly(ICorDebugAppDomain domain) : ICorDebugAssembly
    {
      public int GetAppDomain(out ICorDebugAppDomain appDomain) { appDomain = domain; return 0; }
      public int GetName(uint cchName, out uint pcchName, char[] szName) { pcchName = 0; return -1; }
      public int EnumerateModules(out ICorDebugModuleEnum modules) { modules = null; return -1; }
    }

    private sealed class Domain(uint id, string name) : ICorDebugAppDomain
    {
      public int GetID(out uint domainId) { domainId = id; return 0; }
      public int EnumerateAssemblies(out ICorDebugAssemblyEnum assemblies) { assemblies = null; return -1; }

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
      public void SubscribeToSymbolsLoad(IModuleInfo moduleInfo, Action<FileSystemPath> processor) { }
      public void ModuleCreated(IModuleInfo moduleInfo) { }
      public OneOf<FileSystemPath, SymbolsLoadingFailureReason> LoadSymbols(Guid mvid, bool shouldDownloadPdb) => SymbolsLoadingFailureReason.SymbolsNotFound;
      public void SymbolsAddedForModule(IModuleInfo moduleInfo, FileSystemPath pathToSymbols) { }
    }

    [Fact]
    public void ModulesAreKeptPerDomainAndFoundByTheirVersionId()
    {
      var builder = new ContainerBuilder();
      builder.RegisterModule(new JetLifetimeModule());
      builder.RegisterModule(JetLoggingModule.Instance);
      using var container = builder.Build();
      using var session = container.BeginLifetimeScope(b =>
      {
        b.RegisterModule(new SessionComponentsModule(GenericCoreClrDebuggerType.Instance, new HashSet<System.Reflection.Assembly> { typeof(CorDebuggerSession).Assembly }));
        b.RegisterGeneric(typeof(Mono.Debugging.Backend.ObjectId.ObjectIdManager<>)).As(typeof(Mono.Debugging.Backend.ObjectId.IObjectIdManager<>)).InstancePerLifetimeScope();
        b.RegisterType<Mono.Debugging.Client.HeuristicPathResolver>().AsSelf().InstancePerLifetimeScope();
        b.RegisterType<WorkerModules>().AsImplementedInterfaces();
        b.RegisterType<ModulesExternalSymbolsProvider>().As<IModulesExternalSymbolsProvider>().InstancePerLifetimeScope();
        b.RegisterInstance(new DebuggerSessionOptions());
      });
      var manager = session.Resolve<CorDebuggerSession>().AppDomainsManager;
      var first = new Domain(1, "first");
      var second = new Domain(2, "second");
      var coreLibrary = typeof(object).Assembly.Location;

      var coreInFirst = manager.GetOrCreateModuleInfo(new Module(coreLibrary, new Assembly(first)));
      var coreInSecond = manager.GetOrCreateModuleInfo(new Module(coreLibrary, new Assembly(second)));
      var own = manager.GetOrCreateModuleInfo(new Module(typeof(AppDomainsTests).Assembly.Location, new Assembly(first)));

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
      Assert.True(manager.RemoveAppDomianInfo(first));
      Assert.Null(manager.TryGetModuleInfo(own.Module));
    }
  }
}
