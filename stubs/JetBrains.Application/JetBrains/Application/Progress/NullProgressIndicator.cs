// Stands in for the host platform's progress indicator that shows nothing.
namespace JetBrains.Application.Progress;

public class NullProgressIndicator : IProgressIndicator
{
  public static IProgressIndicator Create() => new NullProgressIndicator();
}
