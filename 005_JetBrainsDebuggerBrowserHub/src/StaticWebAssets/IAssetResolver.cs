using JetBrains.Util;

namespace JetBrains.Debugger.BrowserHub.StaticWebAssets;

/// <summary>Finds the local file behind an assembly location the runtime in the page reports (a URL or a path).</summary>
public interface IAssetResolver
{
    FileSystemPath ResolveAssemblyLocation(string location);
}
