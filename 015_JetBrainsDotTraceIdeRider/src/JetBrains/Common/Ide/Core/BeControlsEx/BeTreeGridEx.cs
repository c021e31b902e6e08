/*
 * Attaches an indefinite progress control to a tree grid and binds its busy flag to a boolean data
 * provider for the given lifetime; a null provider leaves the tree untouched.
 */
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Common.Ide.Core.BeControlsEx {
  public static class BeTreeGridEx {
    public static BeTreeGrid WithIndefiniteProgress(this BeTreeGrid tree, Lifetime lifetime, [CanBeNull] IDataProviderBase<bool> inProgress) {
      if (inProgress == null)
        return tree;

      var progress = IDE.UI.Extensions.BeControls.GetIndefiniteProgress();
      tree.Progress.Value = progress;

      inProgress.BindToRd(lifetime, progress.InProgress);
      return tree;
    }
  }
}
