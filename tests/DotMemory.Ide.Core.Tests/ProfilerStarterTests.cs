/*
 * Checks ProfilerStarter on a run where IsSupportedOnCurrentOs is false. With an empty temporary
 * install root, no install is found and Profile returns without throwing. The test then adds a
 * product folder and launcher files to see when IsInstalled turns true.
 */
using System.IO;
using DotMemory.Ide.Core;
using JetBrains.Application.Hosting;
using JetBrains.Application.Install.Installable;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Util;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DotMemory.Ide.Core.Tests;

public class ProfilerStarterTests
{
  /// <summary>
  /// Answers no key and no arguments, so there are no command-line parameters to find.
  /// </summary>
  private sealed class CommandLine : IProductCommandLine
  {
    public string? TryGetKeyValue(string key, bool caseSensitive) => null;

    public IEnumerable<string> GetArguments(string[] keys) => Enumerable.Empty<string>();
  }

  private sealed class Inheritor() : CommandLineParametersInheritorBase(new CommandLine());

  [Fact]
  public void ProfileOnLinuxFindsNoProfilerAndStartsNothing()
  {
    var installRoot = Directory.CreateTempSubdirectory();
    var products = new InstalledProductsDiscoveryComponent(FileSystemPath.Parse(installRoot.FullName));

    Assert.False(ProfilerStarter.IsSupportedOnCurrentOs());
    Assert.False(ProfilerStarter.IsInstalled(products));
    ProfilerStarter.Profile(new ProfileConfiguration { Info = new MemoryInfo() }, products, new Inheritor());

    // The product folder alone does not count as an install.
    var hostFolder = Directory.CreateDirectory(Path.Combine(installRoot.FullName, KnownProducts.DotMemory));
    Assert.False(ProfilerStarter.IsInstalled(products));
    // Only the launcher of this processor counts: the memory-standalone job asks to profile on that answer alone.
    var other = RuntimeInformation.OSArchitecture == Architecture.X64 ? "arm64" : "x64";
    File.WriteAllText(Path.Combine(hostFolder.FullName, $"dotMemory.{other}"), "");
    Assert.False(ProfilerStarter.IsInstalled(products));
    // The launcher name uses the lower-cased architecture, for example dotMemory.x64 on an X64
    // machine.
    File.WriteAllText(Path.Combine(hostFolder.FullName, $"dotMemory.{RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant()}"), "");
    Assert.True(ProfilerStarter.IsInstalled(products));
    installRoot.Delete(true);
  }
}
