// Stands in for the Armature DI container's argument rule: which constructor parameter it matches and the tag to build it with.
using System;
using System.Reflection;

namespace BeatyBit.Armature
{
  public class ArgumentTuner
  {
    private readonly Func<ParameterInfo, bool> myMatches;

    public ArgumentTuner(Func<ParameterInfo, bool> matches)
    {
      myMatches = matches;
    }

    public object Tag { get; private set; }

    public ArgumentTuner UseTag(object tag)
    {
      Tag = tag;
      return this;
    }

    /// <summary>The parameter takes this value instead of one built.</summary>
    public ArgumentTuner UseValue(object value)
    {
      Tag = new ValueTag(value);
      return this;
    }

    public sealed record ValueTag(object Value);

    public (bool, object) Match(ParameterInfo parameter) => (myMatches(parameter), Tag);
  }
}
