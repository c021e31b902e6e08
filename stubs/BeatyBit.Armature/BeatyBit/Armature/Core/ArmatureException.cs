// Stands in for the Armature DI container's error when a unit can't be built.
using System;

namespace BeatyBit.Armature.Core
{
  public class ArmatureException : Exception
  {
    public ArmatureException(string message, Exception inner = null) : base(message, inner) { }
  }
}
