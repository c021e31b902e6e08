/*
 * Lists the designer's discoverable types by scanning the exported types of each assembly the
 * shared type resolution service's loader marks as searchable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class JetTypeDiscoveryService : ITypeDiscoveryService
  {
    [NotNull]
    private readonly JetTypeResolutionService myTypeResolutionService;
    
    public JetTypeDiscoveryService([NotNull] JetTypeResolutionService typeResolutionService)
    {
      myTypeResolutionService = typeResolutionService;
    }
    
    public ICollection GetTypes(Type baseType, bool excludeGlobalTypes)
    {
      var result = new List<Type>();
      foreach (var assembly in myTypeResolutionService.Loader.SearchableAssemblies)
      {
        foreach (var t in assembly.ExportedTypes)
        {
          // A null base type returns every exported type. IsSubclassOf is strict, so the base type
          // itself is left out, and so are types that only implement an interface passed as the
          // base type.
          if (baseType == null || t.IsSubclassOf(baseType))
          {
            result.Add(t);
          }
        }
      }
      return result;
    }
  }
}
