// Stands in for the IDE's test runner process, ready to start.
using System.Diagnostics;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;

public interface IPreparedProcess
{
  ProcessStartInfo StartInfo { get; }

  Process Start();
}
