/*
 * Decides whether a catchpoint's exception name or a method breakpoint's CLR type name is generic,
 * by looking for a backtick anywhere in the name.
 */
using Mono.Debugging.Client;

namespace Mono.Debugging.Soft.Utils
{
public static class BreakEventEx
{
  public static bool ForGenericType(this Catchpoint catchpoint) => IsGenericType(catchpoint.ExceptionName);

  public static bool ForGenericType(this MethodBreakpoint methodBreakpoint) => IsGenericType(methodBreakpoint.ClrTypeName);

  private static bool IsGenericType(string typeName) => typeName.IndexOf('`') >= 0;
}
}
