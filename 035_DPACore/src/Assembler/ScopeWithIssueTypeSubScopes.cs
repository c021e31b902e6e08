/*
 * Gives a dependency-injection scope one child scope per issue type. Each child takes this scope's
 * Builder as its parent and registers its IssueType as an instance, so services built there can
 * depend on it. The children are created once in the constructor, either for every value EnumEx
 * returns or only for the supplied ones. RegisterIssueTypeServiceLocator registers a singleton
 * locator that maps each issue type to the T built in its child scope.
 */
using System.Collections.Generic;
using System.Linq;
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Lifetimes;
using DPA.Core.Model;
using JetBrains.Util;

namespace DPA.Core.Assembler
{
  public class ScopeWithIssueTypeSubScopes : StandardScope
  {
    private readonly Dictionary<IssueType, IssueTypeScope> myIssueTypeSessionScopes;

    private class IssueTypeScope : StandardScope
    {
      public IssueTypeScope(Lifetime lifetime, Builder parentBuilder, IssueType issueType)
        : base(lifetime, parentBuilder)
      {
        Builder.Treat<IssueType>().AsInstance(issueType);
      }
    }

    protected ScopeWithIssueTypeSubScopes(Lifetime lifetime, params Builder[] parentBuilders)
      : base(lifetime, parentBuilders)
    {
      myIssueTypeSessionScopes = EnumEx.GetValues<IssueType>().ToDictionary(a => a,
        a => new IssueTypeScope(lifetime, Builder, a));
    }

    protected ScopeWithIssueTypeSubScopes(Lifetime lifetime, ICollection<IssueType> enabledInspections,
      params Builder[] parentBuilders)
      : base(lifetime, parentBuilders)
    {
      myIssueTypeSessionScopes = enabledInspections.ToDictionary(a => a, a => new IssueTypeScope(lifetime, Builder, a));
    }

    public void RegisterIssueTypeServiceLocator<T>(Lifetime lifetime)
    {
      Builder.Treat<IIssueTypeServiceLocator<T>>()
        .AsCreatedWith(() => new IssueTypeServiceLocator<T>(myIssueTypeSessionScopes.ToDictionary(key => key.Key,
          value => value.Value.Builder.Build<T>()))).AsSingleton(lifetime);
    }

    public StandardScope GetIssueTypeScopeBuilder(IssueType issueType)
    {
      // Throws KeyNotFoundException for an issue type left out of the enabled collection given to
      // the constructor.
      return myIssueTypeSessionScopes[issueType];
    }
  }
}
