/*
 * Builds a lookup of designer and designer-serializer type routing definitions, keyed by each
 * definition's TypeName. The constructor seeds it from the built-in provider, and AddRoutingFrom
 * adds providers found in the given assemblies. Both paths go through the same filtering and write
 * into one dictionary, where a later definition with the same TypeName replaces the earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.DotNet.DesignTools.TypeRouting;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core
{
  public class RoutedDefinitions
  {
    private readonly Dictionary<string, TypeRoutingDefinition> myRoutingDefinitions = new();

    public RoutedDefinitions()
    {
      FillRoutedDefinitions(new[] { typeof(DesignerRoutingDefinitionProvider) });
    }

    public void AddRoutingFrom(params Assembly[] assemblies)
    {
      // A type is picked up only if it has both the provider interface and the export attribute;
      // GetTypes throws if any type in an assembly fails to load.
      var firstExportTypes = assemblies.SelectMany(assembly => assembly.GetTypes())
        .Where(t => t.IsAssignableTo(typeof(ITypeRoutingDefinitionProvider)) && t.GetCustomAttribute<ExportTypeRoutingDefinitionProviderAttribute>() is not null);
      FillRoutedDefinitions(firstExportTypes);
    }

    private void FillRoutedDefinitions(IEnumerable<Type> exportTypes)
    {
      foreach (var (key, definition) in GetExportedDefinitions(exportTypes))
        myRoutingDefinitions[key] = definition;
    }
    /// <summary>
    /// The list is built in full before any write, so if one provider's constructor fails, nothing
    /// from that batch is applied.
    /// </summary>
    private static List<KeyValuePair<string, TypeRoutingDefinition>> GetExportedDefinitions(IEnumerable<Type> exportTypes) => exportTypes.Where(
        t => t.IsAssignableTo(typeof(ITypeRoutingDefinitionProvider))
             && !t.IsAbstract
        )
      .Select(t => Activator.CreateInstance(t) as ITypeRoutingDefinitionProvider)
      .SelectMany(p => p.GetDefinitions())
      .Where(d => d.Kind is "Designer" or "DesignerSerializer")
      .Select(definition => new KeyValuePair<string, TypeRoutingDefinition>(definition.TypeName, definition)).ToList();

    public bool TryGetDefinition(string type, out TypeRoutingDefinition definition)
    {
      return myRoutingDefinitions.TryGetValue(type, out definition);
    }
  }
}
