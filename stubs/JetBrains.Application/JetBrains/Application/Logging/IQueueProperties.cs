// Stand-in for the platform's view of a task queue that its logging reports: the task running and the queue sizes.
namespace JetBrains.Application.Logging
{
  public interface IQueueProperties
  {
    string PrintCurrentPrimaryTask();

    string PrintQueueStats();
  }
}
