using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Util;

namespace JetBrains.Debugger.BrowserHub.StaticWebAssets;

/// <summary>
/// Walks the static web assets manifest along the location's path segments: an asset found there is
/// its content root joined with its sub-path; else the first content-root pattern whose file exists;
/// else the fallback resolver.
/// </summary>
public class ManifestAssetResolver : IAssetResolver
{
    private readonly Manifest myManifest;
    private readonly IAssetResolver myFallback;

    public ManifestAssetResolver(Manifest manifest, IAssetResolver fallback)
    {
        myManifest = manifest;
        myFallback = fallback;
    }

    public FileSystemPath ResolveAssemblyLocation(string location)
    {
        var segments = LocalPathOf(location).Split('/', StringSplitOptions.RemoveEmptyEntries);
        var node = myManifest.Root;
        for (var i = 0; i < segments.Length && node != null; i++)
        {
            foreach (var pattern in node.Patterns ?? new List<ManifestPattern>())
            {
                var candidate = ContentRoot(pattern.ContentRootIndex) / string.Join("/", segments.Skip(i));
                if (candidate.ExistsFile) return candidate;
            }
            node = node.Children != null && node.Children.TryGetValue(segments[i], out var child) ? child : null;
        }
        if (node?.Asset is { } asset)
            return ContentRoot(asset.ContentRootIndex) / asset.SubPath;
        return myFallback.ResolveAssemblyLocation(location);
    }

    private FileSystemPath ContentRoot(int index) => FileSystemPath.Parse(myManifest.ContentRoots[index]);

    /// <summary>The path part of a URL, or the location itself, with forward slashes.</summary>
    public static string LocalPathOf(string location) =>
        (Uri.TryCreate(location, UriKind.Absolute, out var uri) && !uri.IsFile ? uri.AbsolutePath : location).Replace('\\', '/');
}
