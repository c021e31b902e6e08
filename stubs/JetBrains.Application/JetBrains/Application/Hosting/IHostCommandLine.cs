// Stands in for the host platform's command line of the host process: its folder and arguments.
namespace JetBrains.Application.Hosting;

public interface IHostCommandLine : ICommandLine
{
  string[] Arguments { get; }
}
