// Stands in for the host build script's builder of a native launcher's command line.
using System.Collections.Generic;

namespace JetBrains.Application.BuildScript.Install.Launcher;

public sealed class LauncherCommandLineBuilder
{
  public List<string> Args { get; } = new();

  public LauncherCommandLineBuilder AddArgsForRunningManagedMethodByAssemblyName(string assemblyName, string typeName, string methodName)
  {
    Args.Add($"ASSEMBLY={assemblyName}");
    Args.Add($"TYPE={typeName}");
    Args.Add($"METHOD={methodName}");
    return this;
  }

  public LauncherCommandLineBuilder AddArg(LauncherCommandLine.Name name, string value = null)
  {
    Args.Add(value == null ? name.ToString() : $"{name}={value}");
    return this;
  }
}
