/*
 * Wraps a string as a build configuration identifier with value equality, equality operators and
 * an IsEmpty test against the Empty instance, which holds the empty string.
 */
using System;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  public struct BuildConfigurationId : IId
  {
    public static readonly BuildConfigurationId Empty = new BuildConfigurationId(string.Empty);

    private readonly string myValue;

    public BuildConfigurationId(string value)
    {
      myValue = value;
    }

    public bool Equals(BuildConfigurationId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      return obj is not null && obj is BuildConfigurationId other && Equals(other);
    }

    /// <summary>
    /// Needs a non-null value; default(BuildConfigurationId) holds null.
    /// </summary>
    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(BuildConfigurationId left, BuildConfigurationId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(BuildConfigurationId left, BuildConfigurationId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue;
    }

    /// <summary>
    /// Uses ordinal string equality, so only the empty string counts as empty; a default instance
    /// holds null and is not empty.
    /// </summary>
    public bool IsEmpty => myValue == Empty.myValue;
  }
}
