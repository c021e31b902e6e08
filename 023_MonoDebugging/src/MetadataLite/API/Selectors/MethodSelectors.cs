/*
 * Named, reusable method selectors that pick specific library methods by name and parameter shape,
 * plus ByName for name-only lookups. Each static field is built once, so under MethodSelector's
 * delegate equality it compares equal only to itself, while ByName instances compare equal by
 * name.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using static Mono.Debugging.MetadataLite.API.MetadataTypeLiteEx;

namespace Mono.Debugging.MetadataLite.API.Selectors
{
  public static class MethodSelectors
  {
    /// <summary>
    /// Two calls with the same name give equal selectors with equal hash codes, so they can serve
    /// as dictionary keys.
    /// </summary>
    public static MethodSelector ByName(string name) => new ByNameMethodSelector(name);

    /// <summary>
    /// The one- and two-parameter byte[] overloads are told apart only by parameter count.
    /// </summary>
    public static readonly MethodSelector AssemblyLoad__RawAssembly = new(m => m.Name == "Load"
      && m.Parameters.Length == 1 && m.Parameters[0].Type.IsArrayOf("System.Byte"));

    public static readonly MethodSelector AssemblyLoad__RawAssembly_RawSymbols = new(m => m.Name == "Load"
      && m.Parameters.Length == 2
      && m.Parameters[0].Type.IsArrayOf("System.Byte") && m.Parameters[1].Type.IsArrayOf("System.Byte"));

    public static readonly MethodSelector AssemblyLoad__Name = new(m => m.Name == "Load"
      && m.Parameters.Length == 1 && m.Parameters[0].Type.IsString());

    /// <summary>Where(source, Func&lt;T, bool&gt;), not the overload whose filter also takes the index.</summary>
    public static readonly MethodSelector EnumerableWhere__Source_Predicate = new(m => m.Name == "Where"
      && m.Parameters.Length == 2 && m.Parameters[1].Type.GenericArguments.Length == 2);

    /// <summary>
    /// Requiring one string parameter rules out the parameterless GetType inherited from
    /// System.Object.
    /// </summary>
    public static readonly MethodSelector AssemblyGetType__Name = new(m => m.Name == "GetType"
      && m.Parameters.Length == 1 && m.Parameters[0].Type.IsString());

    public static readonly MethodSelector TargetDebuggingHelper_GetMscorlibLocation = new(m => m.Name == "GetMscorlibLocation"
      && m.Parameters.Length == 0);

    /// <summary>
    /// Parameter types are compared by full name only, with no core-library check.
    /// </summary>
    public static readonly MethodSelector ArrayCreateInstance__ElementType_Length = new(m => m.Name == "CreateInstance"
      && m.Parameters.Length == 2 && m.Parameters[0].Type.FullName == "System.Type" && m.Parameters[1].Type.FullName == "System.Int32");

    /// <summary>
    /// Matches the Value property getter by name alone.
    /// </summary>
    public static readonly MethodSelector Nullable_GetValue = new(m => m.Name == "get_Value");

    public static readonly MethodSelector ToString = new(m => m.Name == "ToString" && m.Parameters.Length == 0);

    public static readonly MethodSelector Task_SetNotificationForWaitCompletion_Bool =
      new(m => m.Name == "SetNotificationForWaitCompletion" && m.Parameters.IsSingle() && m.Parameters.Single().Type.IsBoolean());

    private class ByNameMethodSelector : MethodSelector
    {
      private readonly string myName;

      public ByNameMethodSelector(string name) :
        base(m => m.Name == name)
      {
        myName = name;
      }

      protected bool Equals(ByNameMethodSelector other)
      {
        return myName == other.myName;
      }

      public override bool Equals(object obj)
      {
        if (obj is null)
          return false;

        if (ReferenceEquals(this, obj))
          return true;

        // The exact-type test means a plain MethodSelector never equals a ByNameMethodSelector,
        // whichever side makes the comparison.
        if (obj.GetType() != GetType())
          return false;

        return Equals((ByNameMethodSelector)obj);
      }

      /// <summary>
      /// Sends the typed overload through the object overload so both comparison paths give the
      /// same answer.
      /// </summary>
      public override bool Equals(MethodSelector other) => Equals((object)other);

      public override int GetHashCode() => myName?.GetHashCode() ?? 0;
    }

  }
}
