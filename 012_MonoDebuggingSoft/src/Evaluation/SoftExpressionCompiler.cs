using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Soft.CallStacks;
using StackFrame = Mono.Debugger.Soft.StackFrame;

namespace Mono.Debugging.Soft.Evaluation
{
  /// <summary>
  /// Compiles an expression with Roslyn (as every engine does: <see cref="DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod"/>), against the frame's assembly and the runtime's core libraries, into a static
  /// method whose parameters are the frame's arguments and locals (those the interpreter is handed: primitives and strings).
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftExpressionCompiler : IDebuggerExpressionCompiler
  {
    public const string TypeName = "DebuggerExpression";
    public const string MethodName = "Evaluate";

    public bool CanCompile(IStackFrame frame) => frame is Backend.CallStacks.IStackFrame<StackFrame>;

    /// <summary>The frame's variables the compiled method takes, in parameter order.</summary>
    public static IReadOnlyList<(string Name, Func<Value> Read, TypeMirror Type)> Variables(StackFrame frame) =>
      frame.Method.GetParameters().Select(parameter => (parameter.Name, (Func<Value>) (() => frame.GetValue(parameter)), parameter.ParameterType))
        .Concat(frame.Method.GetLocals().Where(local => !local.IsArg).Select(local => (local.Name, (Func<Value>) (() => frame.GetValue(local)), local.Type)))
        .Where(variable => SyntaxFacts.IsValidIdentifier(variable.Name) && (variable.Item3.IsPrimitive || variable.Item3.FullName == "System.String"))
        .GroupBy(variable => variable.Name).Select(group => group.First()).ToList();

    public ICompilationResult CompileExpression(IStackFrame frame, MethodInfoForCompilation methodInfoForCompilation, string exp, IEvaluationOptions options)
    {
      var softFrame = frame.GetSoftFrame();
      var parameters = string.Join(", ", Variables(softFrame).Select(variable => variable.Type.FullName + " " + variable.Name));
      var corlib = softFrame.Domain.Corlib.Location;
      var references = new[] { softFrame.Method.DeclaringType.Assembly.Location, corlib, Path.Combine(Path.GetDirectoryName(corlib), "System.dll"), Path.Combine(Path.GetDirectoryName(corlib), "System.Core.dll") };
      return DebuggerCSharpExpressionCompilerUtils.CompileExpressionMethod(TypeName, MethodName, parameters, references, exp);
    }

    /// <summary>Display strings are not compiled for this engine yet: the caller falls back to the plain value.</summary>
    public ICompilationResult CompileDisplayString(IStackFrame frame, TypeInfoForCompilation typeInfoForCompilation, string exp, IEvaluationOptions options) =>
      new FailedResult("Display strings are not compiled by this engine");
  }
}
