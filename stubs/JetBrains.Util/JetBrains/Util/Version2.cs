// Stands in for the platform's two-to-four part version number.
using System;

namespace JetBrains.Util;

public sealed class Version2
{
  public Version2() : this(new Version(0, 0))
  {
  }

  public Version2(Version version) => Version = version;

  public Version Version { get; }

  public override string ToString() => Version.ToString();
}
