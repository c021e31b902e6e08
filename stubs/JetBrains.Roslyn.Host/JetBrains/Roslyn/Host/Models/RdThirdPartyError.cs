// Stands in for the Roslyn worker's model: a third-party analyzer or generator that failed.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdThirdPartyError(RdThirdPartyErrorCause Cause, string Source, string Message, string Details);
