/*
 * Gives each stack value a fixed metadata type and the default origin behaviour. Reading the value
 * as an origin yields the value itself, while assigning to it or reading it as a primitive throws
 * InterpreterException unless a subclass overrides that member.
 */
using System;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A value on the stack is its own origin; it cannot be assigned to.
  /// </summary>
  public abstract class InterpreterStackValueBase : IInterpreterStackValue
  {
    protected InterpreterStackValueBase(IMetadataType type)
    {
      Type = type;
    }

    public IMetadataType Type { get; }

    public virtual IInterpreterStackValue GetStackValue() => this;

    /// <summary>
    /// The message names the concrete subclass through GetType().Name.
    /// </summary>
    public virtual void SetValue(IInterpreterStackValue value) =>
      throw new InterpreterException($"A {GetType().Name} is not a variable and cannot be assigned");

    public virtual T GetPrimitiveValue<T>() =>
      throw new InterpreterException($"A {GetType().Name} is not a primitive value");
  }
}
