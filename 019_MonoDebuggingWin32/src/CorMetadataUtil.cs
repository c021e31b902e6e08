using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32
{
  /// <summary>Reads what the runtime's objects stand for from their modules' metadata, as the session holds it.</summary>
  public static class CorMetadataUtil
  {
    /// <summary>
    /// The function's method with its declaring type; null when the session holds no metadata for its module
    /// or the module's metadata has no such method.
    /// </summary>
    [CanBeNull]
    public static MethodSpecification GetMethodInfo([NotNull] ICorDebugFunction function, [NotNull] CorDebuggerSession session)
    {
      function.GetModule(out var module);
      function.GetToken(out var methodToken);
      function.GetClass(out var corClass);
      corClass.GetToken(out var classToken);
      var assembly = session.MetadataStorage?.GetModuleMetadata(module)?.MetadataAssembly;
      if (assembly?.GetTypeInfoFromToken(new MetadataToken(classToken))?.ToClassType() is not IMetadataClassType owner)
        return null;
      var method = owner.Type.GetMethods().FirstOrDefault(m => m.Token.Value == methodToken);
      return method == null ? null : new MethodSpecification(method, owner);
    }

    /// <summary>The module's own metadata token; throws when the API cannot give it.</summary>
    public static MetadataToken GetMetadataToken([NotNull] ICorDebugModule module)
    {
      System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(module.GetToken(out var token));
      return new MetadataToken(token);
    }

    /// <summary>The method the frame runs; null for no frame, a frame without a function or a module without metadata.</summary>
    [CanBeNull]
    public static IMetadataMethod GetMetadataMethod([NotNull] CorDebuggerSession session, [CanBeNull] ICorFrame frame) =>
      frame?.GetFunctionSafe() is { } function ? GetMethodInfo(function, session)?.Method : null;
  }
}
