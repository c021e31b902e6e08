using System.Collections.Generic;

namespace JetBrains.Rider.Model;

/// <summary>Paths the frontend is to reload from disk.</summary>
public sealed record RdFsRefreshRequest(List<string> Paths, bool Async);
