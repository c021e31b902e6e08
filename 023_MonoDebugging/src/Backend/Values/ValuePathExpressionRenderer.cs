/*
 * Turns a value shown in the debugger into a C# expression that reaches it, choosing the rendering
 * by the entity's kind: backend values render their reference path, and type variable entities
 * render their own path.
 */
using System;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.TypeArguments;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values
{
  // renders ValueReference in backend-specific language
  [DebuggerSessionComponent]
  public class ValuePathExpressionRenderer<TValue> : IValuePathExpressionRenderer<TValue>
    where TValue : class
  {
    public string GetExpressionForValue([NotNull] IValueEntity value, [NotNull] IValueFetchOptions options)
    {
      switch (value)
      {
        case IValue<TValue> backendValue:
          return backendValue.ValueReference.RenderReferencePathCSharp(options);
        case ITypeVariableValueEntity variable:
          return variable.RenderReferencePathCSharp();
        // Entities of any other kind throw NotSupportedException instead of producing a partial
        // expression.
        default:
          throw new NotSupportedException($"Cannot render expression for value {value}");
      }
    }
  }
}
