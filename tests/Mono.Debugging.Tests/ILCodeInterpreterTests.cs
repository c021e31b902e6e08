/*
 * Runs IL bodies through the interpreter with a context that supplies CLR arithmetic, a 64-bit
 * target, options forbidding target invocation, and the body of any called method; every argument
 * goes in as an Int32 primitive. Answers, a DispatchProxy routing each call to a delegate by
 * member name and arguments, provides the interfaces the tests need and is reused by the other
 * test classes. Evaluator wires an ILEvaluator whose executor interprets the generated method, and
 * CompiledExpression compiles a small C# method with Roslyn into assembly bytes for it.
 */
using System;
using System.IO;
using System.Reflection;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.Compilation.RoslynCompilation;
using Mono.Debugging.Metadata;
using Mono.Debugging.Tools;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.IL.Visitor;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Tests
{
  public class ILCodeInterpreterTests
  {
    /// <summary>
    /// Record equality covers the single FullName, so two types with the same name compare equal.
    /// </summary>
    private record TestType(string FullName) : IMetadataType;

    private class KnownTypes : IInterpreterKnownTypes
    {
      public IMetadataType GetKnownType(ElementType elementType) => new TestType("System." + elementType);
      public IMetadataType GetKnownType(string fullName) => new TestType(fullName);
    }

    private class Body : IMethodBody
    {
      /// <summary>
      /// Decodes raw IL bytes; the other constructor takes hand-built instructions, which the call
      /// test needs for its method operand.
      /// </summary>
      public Body(byte[] il, params IMetadataType[] locals) : this(ILDecoder.Decode(il), locals)
      {
      }

      public Body(Instruction[] instructions, params IMetadataType[] locals)
      {
        Instructions = instructions;
        LocalVariables = locals;
      }

      public IMetadataMethod Method => null;
      public Instruction[] Instructions { get; }
      public IMetadataType[] LocalVariables { get; }
      public IMethodBodyExceptionHandler[] ExceptionHandlers => Array.Empty<IMethodBodyExceptionHandler>();
    }

    /// <summary>Answers the members a test names, by name or by name and arguments; any other gives null.</summary>
    public class Answers : DispatchProxy
    {
      public Func<string, object[], object> Answer;

      /// <summary>
      /// Every interface member reaches the delegate by its method name, so property getters arrive
      /// as get_ names.
      /// </summary>
      protected override object Invoke(MethodInfo targetMethod, object[] args) =>
        Answer(targetMethod.Name, args);

      public static T Create<T>(Func<string, object> answer) => Create<T>((name, _) => answer(name));

      public static T Create<T>(Func<string, object[], object> answer)
      {
        // The cast through object reaches the Answers instance behind the proxy, and the delegate
        // must be installed before the proxy is first called.
        var proxy = DispatchProxy.Create<T, Answers>();
        ((Answers) (object) proxy).Answer = answer;
        return proxy;
      }
    }

    private static readonly TestType Int32 = new TestType("System.Int32");

    /// <summary>A context for bodies run without the target: arithmetic, options, and the bodies of called methods.</summary>
    private static IInterpreterContext Context(IMethodBody calleeBody = null) => Answers.Create<IInterpreterContext>(name => name switch
    {
      "get_ClrArithmetic" => ClrArithmetic.Instance,
      "get_TargetIs64Bit" => true,
      "get_Options" => new EvaluationOptions { AllowTargetInvoke = false, InterpreterOptions = InterpreterOptions.Default },
      "GetMethodBody" => calleeBody,
      _ => null
    });

    /// <summary>
    /// Each run gets a new interpreter, and each argument is wrapped as an Int32 primitive.
    /// </summary>
    private static IInterpreterStackValue Run(IMethodBody body, IMethodBody calleeBody, params object[] arguments) =>
      new ILCodeInterpreter(Context(calleeBody), new KnownTypes(), Lifetime.Eternal).Execute(body,
        Array.ConvertAll(arguments, value => (IInterpreterStackValue) new PrimitiveStackValue(value, Int32)));

    /// <summary>
    /// Two Int32 locals, enough for the loop test's sum and counter.
    /// </summary>
    private static IInterpreterStackValue Run(byte[] il, params object[] arguments) => Run(new Body(il, Int32, Int32), null, arguments);

    [Fact]
    public void LoopOverLocalsAndArgumentSumsToN()
    {
      // int sum = 0; for (int i = 1; i <= n; i++) sum += i; return sum;
      byte[] il =
      {
        0x16, 0x0A, 0x17, 0x0B, 0x2B, 0x08,
        0x06, 0x07, 0x58, 0x0A, 0x07, 0x17, 0x58, 0x0B,
        0x07, 0x02, 0x31, 0xF4,
        0x06, 0x2A
      };
      // n = 10 adds 1 through 10 for 55; n = 0 never enters the loop body, so the initial 0 is
      // returned.
      Assert.Equal(55, ((PrimitiveStackValue) Run(il, 10)).Value);
      Assert.Equal(0, ((PrimitiveStackValue) Run(il, 0)).Value);
    }

    [Fact]
    public void WideningConversionsComparesAndBrtrue()
    {
      // (long) a * 3000000000 > 0 ? 1.5 / 2 : -1.0, with a = -1 choosing the else branch
      byte[] il =
      {
        0x02, 0x6A, 0x21, 0x00, 0x5E, 0xD0, 0xB2, 0x00, 0x00, 0x00, 0x00, 0x5A, 0x16, 0x6A, 0xFE, 0x02,
        0x2D, 0x0A, 0x23, 0, 0, 0, 0, 0, 0, 0xF0, 0xBF, 0x2A,
        0x23, 0, 0, 0, 0, 0, 0, 0xF8, 0x3F, 0x23, 0, 0, 0, 0, 0, 0, 0x00, 0x40, 0x5B, 0x2A
      };
      // 3000000000 exceeds Int32.MaxValue, hence the widening. a = -1 makes the product negative,
      // so -1.0 is returned; a = 1 makes it positive, giving 1.5 / 2 = 0.75.
      Assert.Equal(-1.0, ((PrimitiveStackValue) Run(il, -1)).Value);
      Assert.Equal(0.75, ((PrimitiveStackValue) Run(il, 1)).Value);
    }

    [Fact]
    public void StaticCallWithoutTargetRunsInANewInterpretedFrame()
    {
      // Twice(x) => Callee(x) * 2, Callee(a) => a + 1
      var parameter = Answers.Create<IMetadataParameter>(name => name == "get_Type" ? Int32 : null);
      var callee = Answers.Create<IMetadataMethod>(name => name switch
      {
        "get_Name" => "Callee",
        "get_Parameters" => new[] { parameter },
        "get_TypeParameters" => Array.Empty<IMetadataTypeParameter>(),
        "get_IsStatic" => true,
        "get_IsVirtual" => false,
        "get_Signature" => new MethodSignature(1),
        _ => null
      });
      var owner = Answers.Create<IMetadataClassType>(name => name == "get_FullName" ? "Tests.Calculator" : null);
      // Offsets follow real IL sizes: the call at 1 is a one-byte opcode plus a four-byte token,
      // so the next instruction sits at 6.
      var body = new Body(new[]
      {
        new Instruction(0, Opcodes.Ldarg_0),
        new Instruction(1, Opcodes.Get(OpcodeValue.Call), new MethodSpecification(callee, owner)),
        new Instruction(6, Opcodes.Ldc_i4_2),
        new Instruction(7, Opcodes.Mul),
        new Instruction(8, Opcodes.Get(OpcodeValue.Ret))
      });
      // x = 20: the callee body returns 21, and multiplying by 2 gives 42.
      Assert.Equal(42, ((PrimitiveStackValue) Run(body, new Body(new byte[] { 0x02, 0x17, 0x58, 0x2A }), 20)).Value);
    }

    [Fact]
    public void DivisionByZeroIsThrownAndUnknownOpcodesAreRefused()
    {
      // A division by zero comes back as a thrown-exception value naming its type, not as an
      // exception thrown into the test.
      var thrown = Assert.IsType<ThrownExceptionStackValue>(Run(new byte[] { 0x02, 0x16, 0x5B, 0x2A }, 1));
      Assert.Equal("System.DivideByZeroException", thrown.Exception.Type.FullName);
      // ldlen is not one the interpreter runs
      Assert.Throws<InterpreterException>(() => Run(new byte[] { 0x02, 0x8E, 0x2A }, 1));
    }

    [Fact]
    public void ARunAfterAThrowStartsOnAnEmptyStack()
    {
      // One interpreter runs both bodies, so anything the first run leaves behind would be seen by
      // the second.
      var interpreter = new ILCodeInterpreter(Context(), new KnownTypes(), Lifetime.Eternal);
      var one = new IInterpreterStackValue[] { new PrimitiveStackValue(1, Int32) };
      // 7 stays on the stack when 1 / 0 throws; the void body run next returns nothing
      Assert.IsType<ThrownExceptionStackValue>(interpreter.Execute(new Body(new byte[] { 0x1D, 0x02, 0x16, 0x5B, 0x2A }), one));
      // Null means nothing was on the stack to return, so the 7 left by the failed run did not
      // carry over.
      Assert.Null(interpreter.Execute(new Body(new byte[] { 0x2A }), one));
    }

    /// <summary>Plays the engine: runs the evaluator's generated method in the interpreter and gives its value as text.</summary>
    private class InterpretingExecutor : IILCodeExecutor<string>
    {
      /// <summary>
      /// Runs the generated body with no arguments under the caller's lifetime and turns the
      /// primitive result into text, such as "42".
      /// </summary>
      public string ExecuteMethod(IStackFrame frame, ExecutionDataBase executionData, IEvaluationOptions options, Lifetime lf) =>
        ((PrimitiveStackValue) new ILCodeInterpreter(Context(), new KnownTypes(), lf).Execute(executionData.MethodBody, Array.Empty<IInterpreterStackValue>())).Value.ToString();
    }

    /// <summary>An evaluator whose compiler gives the result of compiling the expression in a frame of a session answering the other members.</summary>
    internal static (ILEvaluator<string>, IStackFrame) Evaluator(ICompilationResult compiled, Func<string, object> otherSessionMembers = null,
      Func<ICompilationResult> compile = null, IDebuggerAssemblyLoadHelper loadHelper = null)
    {
      // CanCompile answers true; every other compiler member returns the compile callback's result
      // when one is given, otherwise the fixed result.
      var compiler = Answers.Create<IDebuggerExpressionCompiler>(name => name == "CanCompile" ? true : compile?.Invoke() ?? compiled);
      var info = Answers.Create<ICompilationInfoProvider>(_ => new MethodInfoForCompilation(null, 0x06000001u));
      var metadata = Answers.Create<IMetadataHolder>(_ => new MetadataLoader(Array.Empty<VirtualFileSystemPath>()));
      var controller = Answers.Create<IOperationsController>(_ => new LifetimeDefinition());
      // Options and the operations controller are answered here; any other member goes to the
      // caller's callback, or gives null when there is none.
      var session = Answers.Create<IDebuggerSessionInternal>(name => name switch
      {
        "get_Options" => new DebuggerSessionOptions(),
        "get_OperationsController" => controller,
        _ => otherSessionMembers?.Invoke(name)
      });
      var adapter = Answers.Create<Mono.Debugging.Backend.Values.IFramePhysicalAdapter>(_ => 1UL);
      var frame = Answers.Create<Mono.Debugging.Backend.CallStacks.IStackFrameInternal>(name => name == "get_PhysicalAdapter" ? adapter : session);
      return (new ILEvaluator<string>(info, compiler, metadata, new InterpretingExecutor(), null, null, loadHelper, null), frame);
    }

    /// <summary>static int E.M() { int x = 6; return x * 7; } as a debug build makes it.</summary>
    internal static SuccessResult CompiledExpression()
    {
      // Debug optimization keeps x as a local, and only the core library is referenced.
      var compilation = CSharpCompilation.Create("Expression", new[] { CSharpSyntaxTree.ParseText("static class E { static int M() { int x = 6; return x * 7; } }") },
        new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) }, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Debug));
      var image = new MemoryStream();
      // A failed emit fails the test here rather than inside the evaluator.
      Assert.True(compilation.Emit(image).Success);
      return new SuccessResult(image.ToArray(), "E", "M", Array.Empty<string>());
    }

    internal static readonly EvaluationOptions Options = new EvaluationOptions { AllowTargetInvoke = false, InterpreterOptions = InterpreterOptions.Default };

    [Fact]
    public void ILEvaluatorRunsTheCompiledExpressionsMethodFromItsAssemblyBytes()
    {
      var (evaluator, frame) = Evaluator(CompiledExpression());

      Assert.True(evaluator.IsApplicable(frame, Options));
      // The text is not compiled; the compiler returns the prepared result, so 42 comes back
      // whatever the expression says.
      var value = evaluator.Evaluate(frame, "x * 7", Options);
      Assert.Equal("42", value.GetValue(Options));
      Assert.Equal("System.Int32", ((ILExpressionValueReference<string>) value).ReturnType.FullName);
    }

    [Fact]
    public void AnExpressionMissingLinqIsCompiledAgainAfterLinqIsLoadedOnlyWhenTargetInvokeIsAllowed()
    {
      var compiled = CompiledExpression();
      var linqLoaded = 0;
      // Each LoadLinq call is counted; other members answer false.
      var loadHelper = Answers.Create<IDebuggerAssemblyLoadHelper>(name => name == "LoadLinq" ? linqLoaded++ : false);
      // Until LoadLinq has run, compiling fails and names the LINQ assembly as missing; afterwards
      // it returns the working result.
      ICompilationResult Compile() => linqLoaded > 0 ? compiled : new FailedResult("Enumerable is missing", new[] { DebuggerCSharpExpressionCompilerUtils.LinqLibraryAssemblyIdentity });
      var (evaluator, frame) = Evaluator(null, compile: Compile, loadHelper: loadHelper);

      // With target invocation off, the failure surfaces as a compilation exception and LINQ is
      // never loaded.
      Assert.Throws<ExpressionCompilationException>(() => evaluator.Evaluate(frame, "xs.Sum()", Options).GetValue(Options));
      Assert.Equal(0, linqLoaded);
      var invokeAllowed = new EvaluationOptions { AllowTargetInvoke = true, InterpreterOptions = InterpreterOptions.Default };
      // Allowing target invocation lets the evaluator load LINQ once, compile again and get 42.
      Assert.Equal("42", evaluator.Evaluate(frame, "xs.Sum()", invokeAllowed).GetValue(invokeAllowed));
      Assert.Equal(1, linqLoaded);
    }
  }
}
