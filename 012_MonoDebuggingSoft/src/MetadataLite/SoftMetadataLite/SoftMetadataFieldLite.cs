/*
 * Wraps a Soft debugger field mirror so it can be used through the lite metadata field interface.
 * Most members read straight from the mirror, and type and attribute results are converted through
 * MirrorsToLite on each access. Two instances are equal when they carry the same metadata token
 * and their declaring types report equal, non-null assemblies, and the hash code is built from the
 * same two values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Access;
using Mono.Debugger.Soft;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  public class SoftMetadataFieldLite : IMetadataFieldLite
  {
    public SoftMetadataFieldLite(FieldInfoMirror fieldInfoMirror)
    {
      FieldInfoMirror = fieldInfoMirror;
    }

    public FieldInfoMirror FieldInfoMirror { get; }

    /// <summary>
    /// Matches the full name of each attribute constructor's declaring type against the given name
    /// with an exact, case-sensitive ordinal comparison; true is passed to GetCustomAttributes for
    /// inherited attributes.
    /// </summary>
    public bool HasCustomAttribute(string attributeName)
    {
      return FieldInfoMirror.GetCustomAttributes(true).Any(am => am.Constructor.DeclaringType.FullName.Equals(attributeName, StringComparison.Ordinal));
    }

    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => FieldInfoMirror.GetCustomAttributes(true).Select(am => MirrorsToLite.ToLite(am)).ToArray();

    public string Name => FieldInfoMirror.Name;
    public bool IsSpecialName => FieldInfoMirror.IsSpecialName;
    /// <summary>
    /// Reports the same value as IsSpecialName.
    /// </summary>
    public bool IsRTSpecialName => IsSpecialName;
    public IMetadataTypeLite DeclaringType => MirrorsToLite.ToLite(FieldInfoMirror.DeclaringType);
    public bool IsPrivate => FieldInfoMirror.IsPrivate;
    public bool IsPublic => FieldInfoMirror.IsPublic;
    public bool IsFamily => FieldInfoMirror.IsFamily;
    public bool IsFamilyAndAssembly => FieldInfoMirror.IsFamilyAndAssembly;
    public bool IsFamilyOrAssembly => FieldInfoMirror.IsFamilyOrAssembly;
    public bool IsAssembly => FieldInfoMirror.IsAssembly;
    public IMetadataTypeLite Type => MirrorsToLite.ToLite(FieldInfoMirror.FieldType);
    public bool IsStatic => FieldInfoMirror.IsStatic;
    public bool IsLiteral => FieldInfoMirror.IsLiteral;
    public object GetLiteralValue()
    {
      // Reads the field's value through its declaring type.
      return FieldInfoMirror.DeclaringType.GetValue(FieldInfoMirror);
    }

    public MetadataToken MetadataToken => (MetadataToken) FieldInfoMirror.Metadata.MetadataToken.ToUInt32();

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj)) return true;
      if (!(obj is SoftMetadataFieldLite)) return false;

      var fieldLite = (SoftMetadataFieldLite) obj;
      // Different tokens settle inequality before any assembly lookup.
      if (MetadataToken != fieldLite.MetadataToken) return false;

      var assembly1 = DeclaringType.Assembly;
      var assembly2 = fieldLite.DeclaringType.Assembly;

      // If either assembly is null the fields compare unequal, even when both tokens match; only
      // the ReferenceEquals check above makes an instance equal to itself in that case.
      return assembly1 != null && assembly2 != null && assembly1.Equals(assembly2);
    }
    
    public override int GetHashCode()
    {
      // Combines the assembly's token, or Nil when there is no assembly, with the field's token;
      // for example an assembly token value of 2 and a field token of 5 give 2 * 31 + 5 = 67.
      return (int)((DeclaringType.Assembly?.MetadataToken ?? MetadataToken.Nil).Value * 31u + MetadataToken.Value);
    }
  }
}
