// Stands in for the platform's threading service, which the UI host launcher takes.
namespace JetBrains.Application.Threading
{
  public interface IThreading
  {
  }
}
