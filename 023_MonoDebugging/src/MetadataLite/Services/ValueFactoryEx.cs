/*
 * Creates a debuggee single-dimensional array of the element type, sized to the values. It writes
 * each value through an array role built over a reference to the new array, then returns the
 * array.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.Services
{
  public static class ValueFactoryEx
  {
    /// <summary>A new single-dimensional array in the debuggee holding the given values in order.</summary>
    public static TValue CreateArray<TValue>([NotNull] this IValueFactory<TValue> factory, IStackFrame frame, IValueFetchOptions options,
      [NotNull] IValueRoleFactory<TValue> roleFactory, [NotNull] IMetadataTypeLite elementType, [NotNull] TValue[] values)
      where TValue : class
    {
      var array = factory.CreateSzArray(frame, options, elementType, values.Length);
      // The new array is wrapped in a value reference, so its elements can be addressed by index
      // and set.
      var arrayRole = new SimpleValueReference<TValue>(array, frame, roleFactory).AsArray(options);
      for (var i = 0; i < values.Length; i++)
        arrayRole.GetElementReference(i).SetValue(values[i], options);
      return array;
    }
  }
}
