// Stands in for the IDE's cache of solution files that stack trace paths are resolved against.

namespace JetBrains.ReSharper.Feature.Services.StackTraces;

public class StackTracePathResolverCache
{
}
