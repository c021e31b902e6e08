/*
 * Runs a task synchronously on the calling thread while showing its progress in the frontend's
 * background-task list. Each call registers a BackgroundTaskModel under a new numeric id and
 * forwards the ProgressIndicator's task name, fraction and step name to the model's header,
 * progress and description. A cancel request from the model cancels the indicator. When the
 * Lifetime.Using scope ends, the entry is removed.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application.Progress;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Profilers.Components
{
  public class RiderTaskExecutor : ITaskExecutor
  {
    [NotNull] private readonly BackgroundTasksModel _model;
    private int _taskId;
    [NotNull] private readonly ILogger _logger = Logger.GetLogger<RiderTaskExecutor>();

    public RiderTaskExecutor([NotNull] BackgroundTasksModel model)
    {
      _model = model;
    }

    public bool ExecuteTask(string name, TaskCancelable cancelable, Action<IProgressIndicator> task)
    {
      _taskId++;
      var bgModel = new BackgroundTaskModel(null, name, isCancelable: cancelable == TaskCancelable.Yes);

      return Lifetime.Using(lifetime =>
      {
        // The id is copied into a local so the removal callback targets this task even if a later
        // call changes the field.
        var taskId = _taskId;
        lifetime.OnTermination(() => _model.Tasks.Remove(taskId));

        var indicator = new ProgressIndicator(lifetime);
        indicator.TaskName.Change.Advise_HasNew(lifetime, changed => bgModel.Header.Value = changed.New);
        indicator.Fraction.Change.Advise_HasNew(lifetime, changed => bgModel.Progress.Value = changed.New);
        indicator.StepName.Change.Advise_HasNew(lifetime, changed => bgModel.Description.Value = changed.New);
        bgModel.IsCancelled.WhenTrue(lifetime, _ => indicator.Cancel());
        _model.Tasks.Add(taskId, bgModel);

        try
        {
          task.Invoke(indicator);
          return true;
        }
        catch (Exception e)
        {
          // Cancellation is not logged, but any other exception is. Both return false; true means
          // only that the task completed normally.
          if (!e.IsOperationCanceled())
            _logger.Error(e);

          return false;
        }
      });
    }
  }
}
