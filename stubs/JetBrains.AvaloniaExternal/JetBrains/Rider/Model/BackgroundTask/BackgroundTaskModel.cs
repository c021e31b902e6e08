// Stands in for the IDE frontend's protocol model of one background task: its header, progress and description, and the user's cancel.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Model.BackgroundTask
{
  public class BackgroundTaskModel
  {
    public BackgroundTaskModel(object? id, string header, bool isCancelable = false)
    {
      Header.Value = header;
      IsCancelable = isCancelable;
    }

    public bool IsCancelable { get; }

    public ViewableProperty<string> Header { get; } = new();

    public ViewableProperty<double> Progress { get; } = new();

    public ViewableProperty<string> Description { get; } = new();

    public ViewableProperty<bool> IsCancelled { get; } = new();
  }
}
