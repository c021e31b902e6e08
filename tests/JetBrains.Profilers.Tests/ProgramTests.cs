/*
 * Checks the process's command line. With no arguments, the entry point reports each missing port
 * key on standard error. A Unix-style line maps its keys onto the two argument classes.
 */
using System;
using System.IO;
using JetBrains.AvaloniaExternal.Core.Arguments;
using JetBrains.Util.CommandLineMapper;

namespace JetBrains.Profilers.Tests;

public class ProgramTests
{
  [Fact]
  public void WithoutTheIdeArgumentsTheProcessSaysSoAndStops()
  {
    var error = new StringWriter();
    var previous = Console.Error;
    // Standard error is captured in a string writer, and the finally block restores it even if
    // Main throws.
    Console.SetError(error);
    try
    {
      Program.Main();
    }
    finally
    {
      Console.SetError(previous);
    }
    Assert.Contains("Required key '--render-port' is missing", error.ToString());
    Assert.Contains("Required key '--backend-port' is missing", error.ToString());
  }

  [Fact]
  public void TheStartersArgumentsMapToPortsAndLinks()
  {
    // Undefined keys such as --other are kept as they are rather than rejected; values may follow
    // either "=" or a space.
    var parser = CLI.Parser.UnixStyle("JetBrains.Profilers --backend-port=1 --frontend-port 2 --render-port=3 --other", x => x.TreatUndefinedKeyAsIs());
    var arguments = ExternalProcessHelpers.TryParseArguments<ExternalProcessArguments>(parser);
    var avalonia = ExternalProcessHelpers.TryParseArguments<ExternalProcessAvaloniaArguments>(parser);
    // --frontend-port fills RiderPort and --render-port the render protocol port, e.g. 1, 2, 3
    // here.
    Assert.Equal((1, 2, 3), (arguments.BackendPort, arguments.RiderPort, avalonia.RenderProtocolPort));
    // No link key is on the line, so the link keeps its default name.
    Assert.Equal("WindowManagementModel", avalonia.WindowManagementModelLink);
  }
}
