/*
 * An interpreter-made array: its element type plus an element array that callers share. A write
 * through an element's address therefore changes the array in place.
 */
using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A single-dimension zero-based array made by the interpreter.
  /// </summary>
  public class SZArrayStackValue : InterpreterStackValueBase, ICanBeDefaultValue
  {
    public SZArrayStackValue(IMetadataType elementType, IInterpreterStackValue[] elements, IMetadataType type) : base(type)
    {
      ElementType = elementType;
      Elements = elements;
    }

    public IMetadataType ElementType { get; }

    public IInterpreterStackValue[] Elements { get; }

    public bool IsDefaultValue => false;

    /// <summary>
    /// Each element is converted through GetPrimitiveValue, so any non-primitive element throws.
    /// </summary>
    public T[] ToPrimitiveArray<T>() => Elements.Select(element => element.GetPrimitiveValue<T>()).ToArray();
  }
}
