// Stands in for the Armature DI container's last step of a rule: arguments and singleton.
using System.Linq;
using BeatyBit.Armature.Core;

namespace BeatyBit.Armature
{
  public class FinalTuner
  {
    public FinalTuner(Registration registration)
    {
      Registration = registration;
    }

    public Registration Registration { get; }

    public FinalTuner UsingArguments(params ArgumentTuner[] arguments)
    {
      Registration.ArgumentRules = Registration.ArgumentRules.Concat(arguments.Select(a => new System.Func<System.Reflection.ParameterInfo, (bool, object)>(a.Match))).ToArray();
      return this;
    }

    /// <summary>Argument rules, and plain values that the parameter of their type takes.</summary>
    public FinalTuner UsingArguments(params object[] arguments) =>
      UsingArguments(arguments.Select(a => a as ArgumentTuner ?? new ArgumentTuner(p => p.ParameterType.IsInstanceOfType(a)).UseValue(a)).ToArray());

    public void AsSingleton() => Registration.IsSingleton = true;
  }
}
