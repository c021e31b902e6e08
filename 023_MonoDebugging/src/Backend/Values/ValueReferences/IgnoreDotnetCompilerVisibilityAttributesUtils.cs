/*
 * Extension checks that decide whether a field or value reference should skip the compiler's
 * visibility attributes, which is the case for fields backing primary-constructor parameters.
 */
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public static class IgnoreDotnetCompilerVisibilityAttributesUtils
  {
    public static bool IgnoreDotnetVisibilityAttributes(this IMetadataFieldLite field)
    {
      // True only when the field name parses as a compiler-generated primary-constructor field;
      // the extracted name is discarded.
      return DotNetCompilerNamingUtil.TryExtractPrimaryCtorFieldName(field.Name, out var _);
    }
    
    public static bool IgnoreDotnetVisibilityAttributes(this IValueReference valueReference)
    {
      // A marker-interface test; PrimaryCtorFieldValueReference implements it, so its references
      // answer true.
      return valueReference is IIgnoreDotnetCompilerVisibilityAttributes;
    }
  }
}
