/*
 * Tests the CallStaticConstructor extension on a fake runtime type whose class token comes from
 * this test assembly. The session's metadata storage returns this assembly's metadata for any
 * module, so the extension can look the class up by token without a live runtime. The fake type
 * answers only its kind, its class and its token; its other queries fail, and its module is null.
 */
using System;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Tools;

namespace Mono.Debugging.Win32.Tests
{
  public class StaticConstructorTests
  {
    /// <summary>
    /// Declares no static members, so its metadata holds no static constructor.
    /// </summary>
    private class Plain { }

    /// <summary>
    /// Loads this test assembly's metadata once, with no extra search paths, for OwnModule to hand
    /// out.
    /// </summary>
    private static readonly IMetadataAssembly ourAssembly = new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
      .TryLoadFrom(VirtualFileSystemPath.Parse(typeof(StaticConstructorTests).Assembly.Location, InteractionContext.SolutionContext));

    /// <summary>A runtime type of this test's module (by its class's token), or one with no class.</summary>
    private sealed record RuntimeType(CorElementType Kind, Type Class) : ICorDebugType, ICorDebugClass
    {
      public int GetType(out CorElementType type) { type = Kind; return 0; }
      public int GetClass(out ICorDebugClass corClass) { corClass = this; return 0; }
      /// <summary>
      /// The failure result marks queries that the fake does not support.
      /// </summary>
      public int GetFirstTypeParameter(out ICorDebugType type) { type = null; return -1; }
      public int EnumerateTypeParameters(out ICorDebugTypeEnum types) { types = null; return -1; }
      public int GetRank(out uint rank) { rank = 0; return -1; }
      public int GetBase(out ICorDebugType type) { type = null; return -1; }
      public int GetStaticFieldValue(uint fieldDef, ICorDebugFrame frame, out ICorDebugValue value) { value = null; return -1; }
      /// <summary>
      /// Null is enough here, because OwnModule ignores the module it is given.
      /// </summary>
      public int GetModule(out ICorDebugModule module) { module = null; return 0; }
      /// <summary>
      /// The reflection token matches the row the metadata loader reads, because both come from the
      /// same assembly file.
      /// </summary>
      public int GetToken(out uint token) { token = (uint) Class.MetadataToken; return 0; }
    }

    private sealed class OwnModule : IMetadataStorage<ICorDebugModule>
    {
      public MetadataLoader MetadataLoader => null;
      /// <summary>
      /// Returns the same metadata whatever the module, so every lookup resolves against this test
      /// assembly.
      /// </summary>
      public DebuggerModuleMetadata GetModuleMetadata(ICorDebugModule module) => new(ourAssembly, null, true, ourAssembly.Location, null);
      public void ClearMetadataForModule(ICorDebugModule module) { }
    }

    [Fact]
    public void OnlyAClassOrValueTypeWithAStaticConstructorGetsOneRun()
    {
      var logger = JetBrains.Util.Logging.Logger.GetLogger<StaticConstructorTests>();
      // Only MetadataStorage is set, so the extension reads the class metadata through OwnModule.
      var session = new GenericCoreClrDebuggerSession(Lifetime.Eternal, logger, new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(),
        null, null, null, new RazorPathResolution.RazorFilePathResolverManager(), null) { MetadataStorage = new OwnModule() };

      // Neither reaches an evaluation (none is given): an array is not initialised this way, a class without one counts as done.
      Assert.False(new RuntimeType(CorElementType.ELEMENT_TYPE_SZARRAY, null).CallStaticConstructor(session, null, null, null, logger));
      Assert.True(new RuntimeType(CorElementType.ELEMENT_TYPE_CLASS, typeof(Plain)).CallStaticConstructor(session, null, null, null, logger));
    }
  }
}
