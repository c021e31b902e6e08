/*
 * Adapts one custom attribute read from the debuggee into the lite model. Its constructor,
 * positional arguments and named arguments are wrapped through MirrorsToLite each time a property
 * is read, and each read builds a new array.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Soft.MetadataLite.SoftMetadataLite
{
  /// <summary>
  /// One custom attribute usage read from the debuggee: its constructor, positional arguments and
  /// the named field and property assignments.
  /// </summary>
  public class SoftMetadataCustomAttributeLite : IMetadataCustomAttributeLite
  {
    private readonly CustomAttributeDataMirror myAttribute;

    public SoftMetadataCustomAttributeLite(CustomAttributeDataMirror attribute)
    {
      myAttribute = attribute;
    }

    public IMetadataMethodLite UsedConstructor => MirrorsToLite.ToLite(myAttribute.Constructor);

    /// <summary>
    /// Each positional argument becomes a SoftMetadataAttributeValueLite.
    /// </summary>
    public IReadOnlyList<IMetadataAttributeValueLite> ConstructorArguments => myAttribute.ConstructorArguments.Select(MirrorsToLite.ToLite).ToArray();

    /// <summary>
    /// Named arguments are split by which of Field and Property is set, so a field argument lands
    /// here and a property argument lands in InitializedProperties. An argument with neither set
    /// appears in no list.
    /// </summary>
    public IReadOnlyList<IMetadataFieldInitializationLite> InitializedFields => myAttribute.NamedArguments
      .Where(a => a.Field != null).Select(a => (IMetadataFieldInitializationLite) new SoftMetadataFieldInitializationLite(a.Field, a.TypedValue)).ToArray();

    public IReadOnlyList<IMetadataPropertyInitializationLite> InitializedProperties => myAttribute.NamedArguments
      .Where(a => a.Property != null).Select(a => (IMetadataPropertyInitializationLite) new SoftMetadataPropertyInitializationLite(a.Property, a.TypedValue)).ToArray();
  }
}
