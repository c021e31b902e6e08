// Protocol model value pairing an operating system with a runtime; the key of the per-runtime configuration selections.
namespace JetBrains.Rider.Model;

public sealed record OsAndRuntime(Os Os, Runtime Runtime);
