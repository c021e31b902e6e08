/*
 * Wraps a Soft debugger property mirror for the lite metadata property interface. Accessors are
 * looked up including non-public ones and come back as lite methods, or null when absent. Indexer
 * detection reuses those accessors, and the metadata token comes from the mirror's metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Access;
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;
using JetBrains.Annotations;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  public class SoftMetadataPropertyLite : IMetadataPropertyLite
  {
    [NotNull]
    public PropertyInfoMirror PropertyInfoMirror { get; }

    public SoftMetadataPropertyLite(PropertyInfoMirror propertyInfoMirror)
    {
      PropertyInfoMirror = propertyInfoMirror;
    }

    public bool HasCustomAttribute(string attributeName)
    {
      // Matches the attribute constructor's declaring type full name using an exact ordinal
      // comparison, with inherited attributes included.
      return PropertyInfoMirror.GetCustomAttributes(true).Any(am => am.Constructor.DeclaringType.FullName.Equals(attributeName, StringComparison.Ordinal));
    }

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => PropertyInfoMirror.GetCustomAttributes(true).Select(am => MirrorsToLite.ToLite(am)).ToArray();

    public string Name => PropertyInfoMirror.Name;
    public bool IsSpecialName => PropertyInfoMirror.IsSpecialName;
    /// <summary>
    /// Taken from IsSpecialName, so both flags always agree.
    /// </summary>
    public bool IsRTSpecialName => PropertyInfoMirror.IsSpecialName;
    public IMetadataTypeLite DeclaringType => MirrorsToLite.ToLite(PropertyInfoMirror.DeclaringType);
    public IMetadataTypeLite Type => MirrorsToLite.ToLite(PropertyInfoMirror.PropertyType);
    /// <summary>
    /// Returns the same value as Type.
    /// </summary>
    public IMetadataTypeLite SubstitutedType => Type;
    public IMetadataMethodLite Getter
    {
      get
      {
        // Passing true includes non-public getters.
        var methodMirror = PropertyInfoMirror.GetGetMethod(true);
        if (methodMirror == null)
        {
          return null;
        }

        return MirrorsToLite.ToLite(methodMirror);
      }
    }

    public IMetadataMethodLite Setter
    {
      get
      {
        // Passing true includes non-public setters, and a missing setter yields null.
        var methodMirror = PropertyInfoMirror.GetSetMethod(true);
        return methodMirror == null
                 ? null
                 : MirrorsToLite.ToLite(methodMirror);
      }
    }

    public bool IsIndexer()
    {
      // Uses the getter when present and falls back to the setter otherwise.
      var methodMirror = PropertyInfoMirror.GetGetMethod(true) ?? PropertyInfoMirror.GetSetMethod(true);
      // With neither accessor, the lifted comparison of null > 0 evaluates to false rather than
      // throwing.
      return methodMirror?.GetParameters().Length > 0;
    }

    public MetadataToken MetadataToken => (MetadataToken) PropertyInfoMirror.Metadata.MetadataToken.ToUInt32();
  }
}
