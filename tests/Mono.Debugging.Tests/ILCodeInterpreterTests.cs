using System;
using System.Reflection;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.IL.Visitor;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Tests
{
  public class ILCodeInterpreterTests
  {
    private record TestType(string FullName) : IMetadataType;

    private class KnownTypes : IInterpreterKnownTypes
    {
      public IMetadataType GetKnownType(ElementType elementType) => new TestType("System." + elementType);
      public IMetadataType GetKnownType(string fullName) => new TestType(fullName);
    }

    private class Body : IMethodBody
    {
      public Body(byte[] il, params IMetadataType[] locals)
      {
        Instructions = ILDecoder.Decode(il);
        LocalVariables = locals;
      }

      public IMetadataMethod Method => null;
      public Instruction[] Instructions { get; }
      public IMetadataType[] LocalVariables { get; }
      public IMethodBodyExceptionHandler[] ExceptionHandlers => Array.Empty<IMethodBodyExceptionHandler>();
    }

    /// <summary>A context that answers only what running a body without calls needs.</summary>
    public class Context : DispatchProxy
    {
      protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
      {
        "get_ClrArithmetic" => ClrArithmetic.Instance,
        "get_TargetIs64Bit" => true,
        _ => throw new NotSupportedException(targetMethod.Name)
      };
    }

    private static IInterpreterStackValue Run(byte[] il, params object[] arguments)
    {
      var context = DispatchProxy.Create<IInterpreterContext, Context>();
      var int32 = new TestType("System.Int32");
      var interpreter = new ILCodeInterpreter(context, new KnownTypes(), Lifetime.Eternal);
      return interpreter.Execute(new Body(il, int32, int32),
        Array.ConvertAll(arguments, value => (IInterpreterStackValue) new PrimitiveStackValue(value, int32)));
    }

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
      Assert.Equal(-1.0, ((PrimitiveStackValue) Run(il, -1)).Value);
      Assert.Equal(0.75, ((PrimitiveStackValue) Run(il, 1)).Value);
    }

    [Fact]
    public void DivisionByZeroIsThrownAndUnknownOpcodesAreRefused()
    {
      var thrown = Assert.IsType<ThrownExceptionStackValue>(Run(new byte[] { 0x02, 0x16, 0x5B, 0x2A }, 1));
      Assert.Equal("System.DivideByZeroException", thrown.Exception.Type.FullName);
      // ldlen is not one the interpreter runs
      Assert.Throws<InterpreterException>(() => Run(new byte[] { 0x02, 0x8E, 0x2A }, 1));
    }
  }
}
