/*
 * Attaches an indefinite progress indicator to a tree grid and drives its in-progress flag from a
 * boolean data provider for the given lifetime.
 */
using JetBrains.Annotations;
using JetBrains.Common.Util.DataPipes;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.BeControlsEx
{
  public static class BeTreeGridEx
  {
    public static BeTreeGrid WithIndefiniteProgress(
      this BeTreeGrid tree, Lifetime lifetime,
      [CanBeNull] IDataProvider<bool> inProgress)
    {
      // A null provider returns the tree unchanged, with no progress indicator set.
      if (inProgress == null) return tree;
      var progress = BeControls.GetIndefiniteProgress();
      tree.Progress.Value = progress;
      inProgress.BindToRd(lifetime, progress.InProgress);
      return tree;
    }
  }
}
