using System;
using JetBrains.Util;

namespace JetBrains.Debugger.BrowserHub.StaticWebAssets;

/// <summary>Takes the file name of the location and looks for it beside the application's output assembly.</summary>
public class OutputFolderAssetResolver : IAssetResolver
{
    private readonly FileSystemPath myOutputAssemblyPath;

    public OutputFolderAssetResolver(FileSystemPath outputAssemblyPath) => myOutputAssemblyPath = outputAssemblyPath;

    public FileSystemPath ResolveAssemblyLocation(string location) =>
        myOutputAssemblyPath.Directory / System.IO.Path.GetFileName(ManifestAssetResolver.LocalPathOf(location));
}
