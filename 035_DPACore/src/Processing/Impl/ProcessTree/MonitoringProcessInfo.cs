/*
 * Pairs one process's start data with a lifetime chosen by its creator, and exposes an exited flag
 * that starts false and becomes true once OnProcessExited is called; ToString yields the id and
 * image name.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.ProcessTree
{
  public class MonitoringProcessInfo
  {
    public Lifetime Lifetime;
    public ProcessStartInfo ProcessStartInfo;

    public readonly ViewableProperty<bool> myIsProcessExited;

    public MonitoringProcessInfo(Lifetime lifetime, [NotNull] ProcessStartInfo processStartInfo)
    {
      Lifetime = lifetime;
      ProcessStartInfo = processStartInfo;
      myIsProcessExited = new ViewableProperty<bool>(false);
    }

    public int ProcessId => ProcessStartInfo.ProcessId;

    public IReadonlyProperty<bool> IsProcessExited => myIsProcessExited;

    public void OnProcessExited()
    {
      myIsProcessExited.Value = true;
    }

    public override string ToString()
    {
      return $"{ProcessId}({ProcessStartInfo.ImageName})";
    }
  }
}
