/*
 * Checks how the stack frame resolver turns an instruction pointer into a method and native
 * offset, using method load events fired on the CLR events. It then turns that result into an IL
 * offset and source lines, using the IL-to-native map and sequence points from the session's
 * methods.
 */
using System;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Session.Impl;
using DPA.Core.Session.Impl.Stacktrace;
using DPA.Core.Session.Metadata;
using DPA.Core.Storage.Dal;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using SequencePoint = DPA.Core.Model.Session.SequencePoint;

namespace DPA.Core.Tests
{
  public class StackframeResolverTests
  {
    private const int MethodIndex = 7;

    [Fact]
    public void InstructionPointerResolvesToTheLoadedMethodsIlOffsetAndSourceLines()
    {
      using var definition = new LifetimeDefinition();
      var clrEvents = new ClrEvents();
      var resolver = new StackframeResolver(definition.Lifetime, clrEvents, new SessionMethods());
      // Loading method 7 lets the resolver map instruction pointers inside its code.
      clrEvents.OnMethodLoad.Fire(new MethodLoad(MethodIndex, 1, 0x06000001, 0x100, 0x1000, "App.Orders", "Load", "void ()", 0));

      // 0x2000 falls in no loaded method, so there is no frame. 0x1007 gives native offset 7 of
      // method 7.
      Assert.Null(resolver.ResolveByInstructionPointer(0x2000, 5));
      var native = resolver.ResolveByInstructionPointer(0x1007, 5);
      Assert.Equal(new NativeRuntimeStackFrame(MethodIndex, 7), native);

      // Native offset 7 lies between the native starts 4 and 10, so it maps to IL offset 2.
      var frame = resolver.ResolveStackFrame(native!.Value);
      Assert.Equal(2, frame.IlOffset);
      Assert.Equal(new[] { 10, 12 }, Array.ConvertAll(frame.SequencePoint!.Value.DocumentPositions, p => p.StartLine));
      // A negative native offset resolves to a frame that isn't user code.
      Assert.False(resolver.ResolveStackFrame(new NativeRuntimeStackFrame(MethodIndex, -1)).IsUserCode);
    }

    // The collector's maps for method 7: native offsets 0, 4, 10 start IL offsets 0, 2, 6; lines 10 and 12 start at IL 0 and 5.
    private class SessionMethods : ISessionMethods
    {
      /// <summary>
      /// Fills the map for any index but returns true only for method 7, so callers must check the
      /// result before using the map.
      /// </summary>
      public bool TryGetILToNativeMap(int managedMethodIndex, out ILToNativeMap map)
      {
        map = new ILToNativeMap(new[] { 0, 2, 6 }, new[] { 0, 4, 10 });
        return managedMethodIndex == MethodIndex;
      }

      /// <summary>
      /// Like the map, the points are filled for any index but reported as found only for method 7.
      /// </summary>
      public bool TryGetSequencePoints(int managedMethodIndex, out SequencePoint[] sequencePoints)
      {
        sequencePoints = new[]
        {
          new SequencePoint { DocumentIndex = 1, IlOffset = 0, DocumentPositions = new[] { new DocumentPosition(10, 1, 10, 9) } },
          new SequencePoint { DocumentIndex = 1, IlOffset = 5, DocumentPositions = new[] { new DocumentPosition(12, 1, 12, 9) } }
        };
        return managedMethodIndex == MethodIndex;
      }

      public MetadataMethod GetMetadataMethod(int managedMethodIndex) => throw new NotSupportedException();
      public bool TryGetMetadataMethod(Guid mvid, MetadataToken methodToken, out int managedMethodIndex) => throw new NotSupportedException();
      /// <summary>
      /// The only member that does nothing; the other members not used here throw.
      /// </summary>
      public void LogStackFrameResolveInfo(int managedMethodIndex, int nativeOffset, int ilOffset, int? ilNextOffset, bool accurateNext, JoinedSequencePoint? joinedSequencePoint) { }
      public void SetAsyncMethodDeclaration(int managedMethodIndex, int declarationManagedMethodIndex) => throw new NotSupportedException();
      public bool TryGetAsyncMethodDeclaration(int managedMethodIndex, out int declarationManagedMethodIndex) => throw new NotSupportedException();
      public bool IsMethodPersisted(int managedMethodIndex) => throw new NotSupportedException();
      public void SetMethodIlHash(int managedMethodIndex, MethodBodyHash hash) => throw new NotSupportedException();
      public bool TryGetMethodIlHash(Method method, out MethodBodyHash hash) => throw new NotSupportedException();
      public bool TryGetPersistedMethod(int managedMethodIndex, out Method method) => throw new NotSupportedException();
      public void SetPersistedMethod(int managedMethodIndex, Method method) => throw new NotSupportedException();
      public void ProcessMethodsUntilCallTreeNodeIndex(int callTreeNodeIndex) => throw new NotSupportedException();
    }
  }
}
