/*
 * Calls a base-library method through reflection in the debugger's own process. It finds the
 * runtime System.Type by the owner's full name and picks a public method by name, static-ness and
 * argument count. It then turns the interpreter values into plain objects, invokes the method, and
 * wraps the result back as a stack value. An exception the method throws comes back through the
 * out parameter rather than being raised.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.MethodHooking
{
  /// <summary>
  /// Runs a method of the base library in the debugger's own runtime on interpreter values, for
  /// methods that give the same result there (formatting, parsing, math).
  /// </summary>
  public static class MethodHookingUtils
  {
    public static IInterpreterStackValue CallMethodOnDebuggerRuntime(MethodInstantiation methodInstantiation,
      IInterpreterStackValue[] parameters, out ThrownExceptionStackValue exception, IInterpreterContext context,
      CultureInfo cultureInfo = null)
    {
      exception = null;
      var specification = methodInstantiation.MethodSpecification;
      var type = Type.GetType(specification.OwnerType.FullName)
                 ?? throw new InterpreterException($"Type {specification.OwnerType.FullName} is not in the debugger's runtime");
      var isStatic = specification.Method.IsStatic;
      // For an instance method, parameters[0] is the receiver, so it is left out here. An optional
      // culture becomes an extra last argument and is included in the count the method match uses.
      var arguments = parameters.Skip(isStatic ? 0 : 1).Select(ToRuntimeObject).ToList();
      if (cultureInfo != null)
        arguments.Add(cultureInfo);
      // The first method with a matching name, static-ness and count is taken, so overloads with
      // equal counts are not told apart by parameter type.
      var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                     .FirstOrDefault(m => m.Name == specification.Method.Name && m.IsStatic == isStatic && m.GetParameters().Length == arguments.Count)
                   ?? throw new InterpreterException($"Method {type}.{specification.Method.Name} is not in the debugger's runtime");
      try
      {
        // Each argument is converted to its parameter type: an int32 0 passed where the method
        // takes long becomes 0L. A value that is null, already of that type, or not IConvertible
        // passes through unchanged.
        var converted = arguments.Zip(method.GetParameters(), (argument, parameter) => Convert(argument, parameter.ParameterType)).ToArray();
        var receiver = isStatic ? null : Convert(ToRuntimeObject(parameters[0]), type);
        var result = method.Invoke(receiver, converted);
        var returnType = specification.Method.ReturnValue?.Type;
        // Nulls, strings and primitive CLR values come back as their stack counterparts; any other
        // object is wrapped in a DebuggerRuntimeObjectStackValue.
        return result switch
        {
          null => new NullStackValue(returnType),
          string text => new StringStackValue(text, returnType),
          _ when result.GetType().IsPrimitive => new PrimitiveStackValue(result, returnType),
          _ => new DebuggerRuntimeObjectStackValue(result, returnType)
        };
      }
      catch (TargetInvocationException e)
      {
        // Only exceptions thrown inside the invoked method are caught here. The result is null,
        // and the wrapped exception carries no metadata type.
        exception = new ThrownExceptionStackValue(new DebuggerRuntimeObjectStackValue(e.InnerException, null));
        return null;
      }
    }

    private static object Convert(object value, Type type) =>
      value == null || type.IsInstanceOfType(value) || !(value is IConvertible) ? value : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    /// <summary>
    /// A pointer argument is followed to its current target before conversion.
    /// </summary>
    private static object ToRuntimeObject(IInterpreterStackValue value) => value.GetStackValue() switch
    {
      PrimitiveStackValue primitive => primitive.Value,
      StringStackValue text => text.Value,
      DebuggerRuntimeObjectStackValue runtimeObject => runtimeObject.Value,
      NullStackValue => null,
      AddressStackValue address => ToRuntimeObject(address.Dereference(address.Type)),
      var other => throw new InterpreterException($"A {other.GetType().Name} cannot be passed to the debugger's runtime")
    };
  }
}
