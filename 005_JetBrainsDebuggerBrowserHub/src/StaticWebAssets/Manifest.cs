using System.Collections.Generic;

namespace JetBrains.Debugger.BrowserHub.StaticWebAssets;

/// <summary>A static web assets runtime manifest: content roots and a tree of request path segments.</summary>
public class Manifest
{
    public List<string> ContentRoots { get; set; } = new();
    public ManifestNode? Root { get; set; }
}

public class ManifestNode
{
    public Dictionary<string, ManifestNode>? Children { get; set; }
    public ManifestAsset? Asset { get; set; }
    public List<ManifestPattern>? Patterns { get; set; }
}

public class ManifestAsset
{
    public int ContentRootIndex { get; set; }
    public string SubPath { get; set; } = "";
}

public class ManifestPattern
{
    public int ContentRootIndex { get; set; }
    public string Pattern { get; set; } = "";
}
