using System;
using System.Reflection;
using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Win32.Utils
{
  public static class MethodSpecificationEx
  {
    /// <summary>Marked [CompilerGenerated], or named as only a compiler names members.</summary>
    public static bool IsCompilerGenerated([CanBeNull] this MethodSpecification method) =>
      method?.Method != null &&
      (method.Method.HasCustomAttribute("System.Runtime.CompilerServices.CompilerGeneratedAttribute") ||
       DotNetCompilerNamingUtil.IsCompilerGeneratedMemberName(method.Method.Name));

    /// <summary>A property's accessor or an operator: a special-name method named get_, set_ or op_.</summary>
    public static bool IsPropertyOrOperatorMethod([CanBeNull] this MethodSpecification method)
    {
      var name = method?.Method?.Name;
      return name != null && (method.Method.Attributes & MethodAttributes.SpecialName) != 0 &&
             (name.StartsWith("get_", StringComparison.Ordinal) || name.StartsWith("set_", StringComparison.Ordinal) ||
              name.StartsWith("op_", StringComparison.Ordinal));
    }
  }
}
