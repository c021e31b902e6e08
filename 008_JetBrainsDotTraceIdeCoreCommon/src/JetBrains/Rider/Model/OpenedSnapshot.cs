using JetBrains.Collections.Viewable;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The protocol model of one snapshot tab: the snapshot file, the tab's title and the view the backend builds for it.
  /// </summary>
  public class OpenedSnapshot
  {
    public OpenedSnapshot(string path)
    {
      Path = path;
    }

    public string Path { get; }

    public IViewableProperty<string> TabName { get; } = new ViewableProperty<string>("");

    /// <summary>The snapshot's view; null while it is built or when the snapshot has none.</summary>
    public IViewableProperty<BeControl> View { get; } = new ViewableProperty<BeControl>();
  }
}
