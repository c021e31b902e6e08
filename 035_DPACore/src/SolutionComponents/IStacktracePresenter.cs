/*
 * Shows a stacktrace string under a title that may be null; the stacktrace itself must not be
 * null.
 */
using DPA.Core.Model;
using JetBrains.Annotations;

namespace DPA.Core.SolutionComponents
{
  public interface IStacktracePresenter
  {
    void ShowStacktrace([CanBeNull]string title, [NotNull]string stacktrace);
  }
}
