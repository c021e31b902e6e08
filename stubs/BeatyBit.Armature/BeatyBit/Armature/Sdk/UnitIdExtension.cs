// Stands in for the Armature DI container's unit id helpers.
using System;
using BeatyBit.Armature.Core;

namespace BeatyBit.Armature.Sdk
{
  public static class UnitIdExtension
  {
    /// <summary>The unit's kind when it is a type, else null.</summary>
    public static Type GetUnitTypeSafe(this UnitId unitId) => unitId.Kind as Type;
  }
}
