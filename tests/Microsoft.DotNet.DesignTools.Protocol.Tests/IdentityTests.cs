/*
 * Checks the keys and names that session ids and type identities give. A session id built from one
 * number hashes and compares equal to one built from that number and a second. A generic type
 * definition equals its constructed types, and a type outside the core library reports its
 * assembly-qualified name.
 */
using System.Collections.Generic;
using Microsoft.DotNet.DesignTools.Protocol.Types;

namespace Microsoft.DotNet.DesignTools.Protocol.Tests;

/// <summary>Session ids and type identities as keys and names of what crosses the pipe.</summary>
public class IdentityTests
{
  [Fact]
  public void ASessionIdWithoutProcessFindsTheEqualOneWithProcessInAHashSet()
  {
    var sessions = new HashSet<SessionId> { new SessionId(5, 12) };

    Assert.Contains(new SessionId(5), sessions);
  }

  [Fact]
  public void AGenericTypeDefinitionIsIdentifiedAsItsConstructedTypes()
  {
    Assert.Equal(TypeIdentity.FromType(typeof(List<int>)), TypeIdentity.FromType(typeof(List<>)));
    // Dictionary<int, string>.KeyCollection is generic over its declaring type's two parameters,
    // so its identity reports two type arguments.
    Assert.Equal(2, TypeIdentity.FromType(typeof(Dictionary<int, string>.KeyCollection)).TypeArguments?.Length);
  }

  [Fact]
  public void ATypeOutsideTheCoreLibraryOrAbsentHereHasItsAssemblyQualifiedName()
  {
    Assert.Equal(typeof(IdentityTests).AssemblyQualifiedName, TypeIdentity.FromType(typeof(IdentityTests)).AssemblyQualifiedName);
    Assert.Equal("Acme.Controls.FancyBox, Acme.Controls", new TypeIdentity("Acme.Controls", "Acme.Controls.FancyBox").AssemblyQualifiedName);
  }
}
