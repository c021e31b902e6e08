/*
 * Wraps a method predicate so it can be stored, compared, and passed through the implicit
 * conversion wherever a Func<IMetadataMethodLite, bool> is expected. Equality is delegate equality
 * on Filter, so selectors built from separately written lambdas compare unequal; subclasses can
 * define their own equality.
 */
using System;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.MetadataLite.API.Selectors
{
  public class MethodSelector : IEquatable<MethodSelector>
  {
    public Func<IMetadataMethodLite, bool> Filter { get; }

    public MethodSelector(Func<IMetadataMethodLite, bool> filter)
    {
      Filter = filter;
    }

    public static implicit operator Func<IMetadataMethodLite, bool>(MethodSelector selector) => selector.Filter;

    public virtual bool Equals(MethodSelector other)
    {
      if (other is null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return Equals(Filter, other.Filter);
    }

    public override bool Equals(object obj)
    {
      if (obj is null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      if (obj.GetType() != GetType())
        return false;

      return Equals((MethodSelector)obj);
    }

    public override int GetHashCode() => Filter?.GetHashCode() ?? 0;
  }
}
