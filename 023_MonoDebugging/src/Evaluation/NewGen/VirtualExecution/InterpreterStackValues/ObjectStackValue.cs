/*
 * Holds an interpreter-made object in one of two forms: a field map filled by SetField, or a boxed
 * value given once through CreateBoxed. Which form applies is fixed at construction, and IsBoxed
 * tells the two apart.
 */
using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// An object made by the interpreter: its fields by field, or the value it boxes.
  /// </summary>
  public class ObjectStackValue : InterpreterStackValueBase, ICanBeDefaultValue
  {
    /// <summary>
    /// Keyed by the field definition alone, so the owner type in a FieldSpecification does not
    /// separate entries.
    /// </summary>
    private readonly Dictionary<IMetadataField, IInterpreterStackValue> myFields = new Dictionary<IMetadataField, IInterpreterStackValue>();
    private readonly IInterpreterStackValue myBoxedValue;

    public ObjectStackValue(IMetadataType type) : base(type)
    {
    }

    private ObjectStackValue(IInterpreterStackValue boxedValue, IMetadataType type) : base(type)
    {
      myBoxedValue = boxedValue;
    }

    public static ObjectStackValue CreateBoxed(IInterpreterStackValue value, IMetadataType type) => new ObjectStackValue(value, type);

    public bool IsBoxed => myBoxedValue != null;

    /// <summary>
    /// Even an object with no fields set is never default, because it is a non-null reference.
    /// </summary>
    public bool IsDefaultValue => false;

    public IInterpreterStackValue UnBox() =>
      myBoxedValue ?? throw new InterpreterException($"Object of type {Type?.FullName} is not a boxed value");

    /// <summary>
    /// A field that was never stored throws instead of yielding its type's default value.
    /// </summary>
    public IInterpreterStackValue GetField(FieldSpecification field) =>
      myFields.TryGetValue(field.Field, out var value) ? value : throw new InterpreterException($"Field {field.Field.Name} is not set");

    public void SetField(FieldSpecification field, IInterpreterStackValue value) => myFields[field.Field] = value;
  }
}
