// Stands in for the host build script's code-signing service; no signing happens here.

namespace JetBrains.Application.BuildScript.Compile.CodeSigning;

public interface IAuthenticodeSigningService
{
}
