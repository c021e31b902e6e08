// Stands in for the host platform's command line of the host process: the current folder, the arguments and the whole line.
using System;
using System.Linq;
using JetBrains.Util;

namespace JetBrains.Application.Hosting;

public sealed class HostCommandLine : IHostCommandLine
{
  public HostCommandLine(FileSystemPath currentDirectory, string[] arguments, string commandLine)
  {
    CurrentDirectory = currentDirectory;
    Arguments = arguments;
    CommandLine = commandLine;
  }

  public FileSystemPath CurrentDirectory { get; }

  public string[] Arguments { get; }

  public string CommandLine { get; }

  public bool IsKeyDefined(string key) => new ProductCommandLine(Arguments).TryGetKeyValue(key, false) != null;
}
