// Stands in for the host platform's command line of the running program: its keys, as --key or --key=value.
namespace JetBrains.Application.Hosting;

public interface ICommandLine
{
  bool IsKeyDefined(string key);
}
