using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  /// <summary>Reads the calls of the statement a step into starts from.</summary>
  public class CorSmartStepIntoProvider
  {
    /// <summary>
    /// The generic parameters of the method being stepped in and of its type, in which the signatures of its calls are read;
    /// an empty context when the method is not found.
    /// </summary>
    public static TypeDecodeContext GetDecodeContext(IMetadataAssemblyInternals assembly, MetadataToken methodToken, ILogger logger)
    {
      var method = assembly?.GetMethodFromToken(methodToken)?.Method;
      if (method == null)
      {
        logger.Warn($"Can't find the method {methodToken.Value:X8} to read its calls in");
        return TypeDecodeContext.Empty;
      }
      return new TypeDecodeContext(method.DeclaringType?.TypeParameters ?? System.Array.Empty<IMetadataTypeParameter>(), method.TypeParameters);
    }
  }
}
