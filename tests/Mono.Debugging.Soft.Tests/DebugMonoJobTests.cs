using System;
using System.IO;
using Host.Jobs;

namespace Mono.Debugging.Soft.Tests
{
  public class DebugMonoJobTests
  {
    [Fact]
    public void SessionStartsReportsVersionAssembliesAndExit()
    {
      var output = new StringWriter();
      var console = Console.Out;
      Console.SetOut(output);
      try
      {
        Assert.Equal(0, new DebugMonoJob().Run(Array.Empty<string>()));
      }
      finally
      {
        Console.SetOut(console);
      }

      var text = output.ToString();
      Assert.Matches(@"Session started: mono 6\.\S+ .*, protocol 2\.\d+", text);
      Assert.Matches(@"Active thread: \d+, state Running", text);
      Assert.Contains("Loaded assembly: /usr/lib/mono/4.5/mscorlib.dll", text);
      Assert.Matches(@"Loaded assembly: .*Sample\.exe", text);
      Assert.Contains("Type loaded: Sample+Point; types in Sample.cs: Sample+Point, Sample", text);
      Assert.Contains("Session reports TargetExited, exit code 0", text);
      Assert.Contains("Program output: hello 49 3 3p", text);
    }
  }
}
