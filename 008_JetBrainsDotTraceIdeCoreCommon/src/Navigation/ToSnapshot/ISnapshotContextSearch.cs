/*
 * A navigation context search that can also be run directly on a required data context.
 */
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.Feature.Services.Navigation;

namespace JetBrains.DotTrace.Ide.Core.Common.Navigation.ToSnapshot
{
  public interface ISnapshotContextSearch : IContextSearch
  {
    void Execute([NotNull] IDataContext context);
  }
}
