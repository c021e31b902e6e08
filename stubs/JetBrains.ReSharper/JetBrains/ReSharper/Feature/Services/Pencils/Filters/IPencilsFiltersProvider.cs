// Stands in for the IDE's source of pencil filters.
using System.Collections.Generic;
using JetBrains.Application.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Feature.Services.Pencils.Filters;

public interface IPencilsFiltersProvider
{
  IEnumerable<IPencilsFilter> GetFilters(Lifetime lifetime, ISolution solution, ISettingsStore store);
}
