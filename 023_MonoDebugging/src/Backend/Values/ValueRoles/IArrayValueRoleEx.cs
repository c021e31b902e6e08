/*
 * Adds convenience operations to any array role: an emptiness test over its dimensions and a bulk
 * write of values into consecutive single indices.
 */
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public static class IArrayValueRoleEx
  {
    public static bool IsEmpty<TValue>(this IArrayValueRole<TValue> array) where TValue : class
    {
      // Returns true only when no dimension is positive, so dimensions [0, 0] give true and [0, 5]
      // give false.
      foreach (var dim in array.Dimensions)
      {
        if (dim > 0)
        {
          return false;
        }
      }

      return true;
    }

    public static void SetValues<TValue>(this IArrayValueRole<TValue> arrayValueRole, TValue[] values)
      where TValue : class
    {
      // For three values this calls SetElement(values[0], 0) through SetElement(values[2], 2),
      // each value going in as a single index.
      for (var i = 0; i < values.Length; i++)
      {
        arrayValueRole.SetElement(values[i], i);
      }
    }
  }
}
