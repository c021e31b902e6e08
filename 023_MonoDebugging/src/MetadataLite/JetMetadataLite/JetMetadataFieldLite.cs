/*
 * Answers the lite field queries from the host field's attribute flags. The declaring type and the
 * field type come through the owner given at wrapping, and the owner's generic arguments are put
 * into the field's declared type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps a host reader's field as seen through its owner type.
  /// </summary>
  public class JetMetadataFieldLite : IMetadataFieldLite
  {
    /// <summary>
    /// Null when ToLite got no owner or one that isn't a class type; DeclaringType then falls back
    /// to the field's own declaring type.
    /// </summary>
    private readonly IMetadataClassType myOwner;

    public JetMetadataFieldLite(IMetadataField field, IMetadataClassType owner)
    {
      MetadataField = field;
      myOwner = owner;
    }

    public IMetadataField MetadataField { get; }

    /// <summary>
    /// Accessibility is a 3-bit value, not separate flags, so the checks below compare the masked
    /// value for equality; a bit test for Family would also pass for FamORAssem (5 &amp; 4 = 4) and
    /// for Public (6 &amp; 4 = 4).
    /// </summary>
    private FieldAttributes Access => MetadataField.Attributes & FieldAttributes.FieldAccessMask;

    public bool HasCustomAttribute(string attributeName) => MetadataField.HasCustomAttribute(attributeName);
    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => MetadataField.CustomAttributes.Select(JetMetadataToLite.ToLite).ToArray();
    public string Name => MetadataField.Name;
    public bool IsSpecialName => (MetadataField.Attributes & FieldAttributes.SpecialName) != 0;
    public bool IsRTSpecialName => (MetadataField.Attributes & FieldAttributes.RTSpecialName) != 0;
    public IMetadataTypeLite DeclaringType => ((IMetadataType) myOwner ?? MetadataField.DeclaringType.ToClassType()).ToLite();
    public bool IsPrivate => Access == FieldAttributes.Private;
    public bool IsPublic => Access == FieldAttributes.Public;
    public bool IsFamily => Access == FieldAttributes.Family;
    public bool IsFamilyAndAssembly => Access == FieldAttributes.FamANDAssem;
    public bool IsFamilyOrAssembly => Access == FieldAttributes.FamORAssem;
    public bool IsAssembly => Access == FieldAttributes.Assembly;

    /// <summary>
    /// The owner's substitution is applied to the declared type, so a field declared with a type
    /// parameter reports the owner's argument for it.
    /// </summary>
    public IMetadataTypeLite Type => MetadataField.Type.SubstituteGenericArguments(JetMetadataTypeLite.SubstitutionOf(myOwner)).ToLite();
    public bool IsStatic => (MetadataField.Attributes & FieldAttributes.Static) != 0;
    public bool IsLiteral => (MetadataField.Attributes & FieldAttributes.Literal) != 0;
    /// <summary>
    /// A non-literal field gives null without asking the reader, so null means either no constant
    /// or a null constant.
    /// </summary>
    public object GetLiteralValue() => IsLiteral ? MetadataField.GetLiteralValue() : null;
    public MetadataToken MetadataToken => MetadataField.Token;
  }
}
