// Stands in for the profiler libraries' filter by a call tree's node: applied while a node is focused, cleared by the button.
using JetBrains.Common.Util.DataPipes;
using JetBrains.UI.RichText;

namespace JetBrains.DotTrace.Features.Filtration;

public sealed class ButtonWithIconModel
{
  private readonly IDataController<RichText> myContent = DataProviders.Create<RichText>(null);

  public IDataProvider<bool> IsApplied => myContent.Transform(content => content != null);

  public IDataProvider<RichText> Content => myContent;

  public IDataProvider<RichText> Tooltip => myContent.Transform(content => content ?? new RichText("The whole call tree"));

  public void Apply(RichText node) => myContent.Value = node;

  public void Clear() => myContent.Value = null;
}
