using System.Collections.Generic;
using JetBrains.Lifetimes;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// The members pinned by the user, by tag (a type or a frame), shown first among a value's children.
  /// </summary>
  public interface IPrioritizedMembersManager
  {
    void AddPrioritizedMember(string tag, string memberName);
    void RemovePrioritizedMember(string tag, string memberName);
    ISet<string> GetPrioritizedMembers(string tag);
    void AddPrioritizedMember(Lifetime lifetime, string parentTag, string memberName);
    ISet<string> GetMembersForType(IMetadataTypeLite type);
  }
}
