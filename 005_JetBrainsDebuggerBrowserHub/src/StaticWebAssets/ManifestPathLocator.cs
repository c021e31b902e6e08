using System.IO;

namespace JetBrains.Debugger.BrowserHub.StaticWebAssets;

public static class ManifestPathLocator
{
    /// <summary>The build's static web assets manifest beside the assembly (App.staticwebassets.runtime.json for App.dll), or null.</summary>
    public static string? FindByAssemblyPath(string assemblyPath)
    {
        var manifestPath = Path.ChangeExtension(assemblyPath, ".staticwebassets.runtime.json");
        return File.Exists(manifestPath) ? manifestPath : null;
    }
}
