// Stands in for the IDE's base of pencil filters: id, text, and whether the switch is shown.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.ReSharper.Feature.Services.Pencils.Filters;

public abstract class PencilsFilterBase : IPencilsFilter
{
  protected PencilsFilterBase(string id, string presentableText, IProperty<bool> isVisible, bool isEnabledByDefault)
  {
    Id = id;
    PresentableText = presentableText;
    IsVisible = isVisible;
    IsEnabledByDefault = isEnabledByDefault;
  }

  public string Id { get; }

  public string PresentableText { get; }

  public IProperty<bool> IsVisible { get; }

  public bool IsEnabledByDefault { get; }

  public abstract string? Kind { get; }
}
