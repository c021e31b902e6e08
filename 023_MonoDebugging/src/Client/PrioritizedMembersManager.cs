/*
 * Keeps a set of member names marked as prioritized for each tag string, and answers queries for
 * types and method frames. Tags are built from generic definitions, so every instantiation of a
 * generic type or method shares one entry. A type tag is "Type#" plus the full name, and a frame
 * tag is "Frame#" plus the owner type's full name, a dot and the method name. The lifetime
 * overload removes its entry when the lifetime ends. The helper extensions check whether a frame
 * has any pinned names, or whether a given member or local is among them.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Instance per debugger session.
  /// </summary>
  [DebuggerSessionComponent]
  public class PrioritizedMembersManager : IPrioritizedMembersManager
  {
    private readonly OneToSetMap<string, string> myTagToMembersMap = new();

    public void AddPrioritizedMember([NotNull] string tag, [NotNull] string memberName)
    {
      myTagToMembersMap.Add(tag, memberName);
    }

    public void RemovePrioritizedMember([NotNull] string tag, [NotNull] string memberName)
    {
      myTagToMembersMap.Remove(tag, memberName);
    }

    [NotNull]
    public ISet<string> GetPrioritizedMembers([NotNull] string tag)
    {
      return myTagToMembersMap.GetValuesSafe(tag);
    }

    public void AddPrioritizedMember(Lifetime lifetime, string parentTag, string memberName)
    {
      AddPrioritizedMember(parentTag, memberName);
      // Removal is tied to lifetime termination, so callers need not call RemovePrioritizedMember
      // themselves.
      lifetime.OnTermination(() => RemovePrioritizedMember(parentTag, memberName));
    }

    public ISet<string> GetMembersForType(IMetadataTypeLite type) =>
      GetPrioritizedMembers(type.GetTag());
  }

  public static class PrioritizedMembersManagerUtil
  {
    public static bool FrameHasPinnedItems(this PrioritizedMembersManager manager, IMetadataMethodLite method) =>
      manager.GetPrioritizedMembers(method.GetTag()).Count > 0;

    public static bool IsMemberPinned(this PrioritizedMembersManager manager, IMetadataTypeLite type, string memberName) =>
      manager.GetMembersForType(type).Contains(memberName);

    /// <summary>
    /// Locals are looked up under the method's frame tag, the same set whose size
    /// FrameHasPinnedItems tests.
    /// </summary>
    public static bool IsLocalPinned(this PrioritizedMembersManager manager, IMetadataMethodLite method, string localName) =>
      manager.GetPrioritizedMembers(method.GetTag()).Contains(localName);
  }

  public static class TagUtil
  {
    public static string GetTag(this IMetadataTypeLite type)
    {
      var typeFqn = type.GetGenericTypeDefinition().FullName;
      return TagFromTypeFqn(typeFqn);
    }

    public static string TagFromTypeFqn(string typeFqn) => $"Type#{typeFqn}";

    public static string GetTag(this IMetadataMethodLite method)
    {
      var definition = method.GetGenericDefinition();
      var typeDefinition = definition.OwnerType.GetGenericTypeDefinition();
      // For example, method M declared on a type whose generic definition has full name N.C gives
      // "Frame#N.C.M".
      return $"Frame#{typeDefinition.FullName}.{definition.Name}";
    }
  }
}
