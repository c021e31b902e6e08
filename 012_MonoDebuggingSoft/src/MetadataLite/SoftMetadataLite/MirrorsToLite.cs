/*
 * Turns soft-debugger mirrors into the metadata-lite wrappers the evaluation core works with, with
 * one overload per mirror kind. Every call creates a fresh wrapper, so wrappers are compared
 * through their Equals, not by reference.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  /// <summary>
  /// Wraps the soft debugger's mirrors into the metadata-lite views; a null mirror gives null.
  /// </summary>
  public static class MirrorsToLite
  {
    /// <summary>
    /// Only the type overload is an extension method, and SoftValueMetadataProvider calls it as
    /// value.Type.ToLite().
    /// </summary>
    public static IMetadataTypeLite ToLite(this TypeMirror type) => type == null ? null : new SoftMetadataTypeLite(type);

    public static IMetadataMethodLite ToLite(MethodMirror method) => method == null ? null : new SoftMetadataMethodMirrorLite(method);

    public static IMetadataParameterLite ToLite(ParameterInfoMirror parameter) => parameter == null ? null : new SoftMetadataParameterLite(parameter);

    public static IMetadataPropertyLite ToLite(PropertyInfoMirror property) => property == null ? null : new SoftMetadataPropertyLite(property);

    public static IMetadataFieldLite ToLite(FieldInfoMirror field) => field == null ? null : new SoftMetadataFieldLite(field);

    public static IMetadataAssemblyLite ToLite(AssemblyMirror assembly) => assembly == null ? null : new SoftMetadataAssemblyLite(assembly);

    /// <summary>
    /// Unlike the overloads above, the two attribute overloads make no null check and always build
    /// a wrapper.
    /// </summary>
    public static IMetadataCustomAttributeLite ToLite(CustomAttributeDataMirror attribute) => new SoftMetadataCustomAttributeLite(attribute);

    public static IMetadataAttributeValueLite ToLite(CustomAttributeTypedArgumentMirror value) => new SoftMetadataAttributeValueLite(value);
  }
}
