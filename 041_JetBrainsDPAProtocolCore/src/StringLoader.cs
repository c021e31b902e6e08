/*
 * Resolves a string id by indexing the solution's string table; the lifetime argument is accepted
 * but not stored.
 */
using DPA.Core.Model.Id;
using JetBrains.Annotations;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Protocol.Core
{
  [UsedImplicitly]
  public class StringLoader : IStringLoader
  {
    private readonly DpaProtocolSolution myDpaProtocolSolution;

    public StringLoader(DpaProtocolSolution dpaProtocolSolution, Lifetime lifetime)
      => myDpaProtocolSolution = dpaProtocolSolution;

    /// <summary>
    /// No check is made for an unknown id; the result is whatever the Strings indexer does.
    /// </summary>
    public string LoadString(StringId id) => myDpaProtocolSolution.Strings[id];
  }
}
