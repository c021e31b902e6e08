// Stands in for the IDE's pencil filter: one switch of the editor's highlighting pencil.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.ReSharper.Feature.Services.Pencils.Filters;

public interface IPencilsFilter
{
  string Id { get; }

  string PresentableText { get; }

  IProperty<bool> IsVisible { get; }

  string? Kind { get; }
}
