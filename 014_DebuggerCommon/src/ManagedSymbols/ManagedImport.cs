/*
 * Plain immutable implementation of IManagedImport that stores the four values it is given.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace Debugger.Common.ManagedSymbols
{
  public class ManagedImport : IManagedImport
  {
    public string Alias { get; }
    public string TargetNamespace { get; }
    public string TargetTypeString { get; }
    public MetadataToken TargetTypeToken { get; }

    /// <summary>
    /// Any of the three strings may be null. A nil token makes TryResolveType fall back to the type
    /// name.
    /// </summary>
    public ManagedImport([CanBeNull] string alias, [CanBeNull] string targetNamespace,
      [CanBeNull] string targetTypeString, MetadataToken targetTypeToken)
    {
      Alias = alias;
      TargetNamespace = targetNamespace;
      TargetTypeString = targetTypeString;
      TargetTypeToken = targetTypeToken;
    }
  }
}
