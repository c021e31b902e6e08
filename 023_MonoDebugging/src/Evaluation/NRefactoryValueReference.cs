using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation
{
  /// <summary>
  /// The result of an expression that an evaluator works out by walking its syntax tree, rather than
  /// compiling it: read-only, named by the expression's text, its type known once it is read.
  /// </summary>
  public abstract class NRefactoryValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    protected NRefactoryValueReference(IStackFrame frame, string expression)
    {
      OriginatingFrame = frame;
      Expression = expression;
    }

    public string Expression { get; }
    public IStackFrame OriginatingFrame { get; }
    public string DefaultName => Expression;
    public ValueOriginKind OriginKind => ValueOriginKind.Expression;
    public ValueFlags DefaultFlags => ValueFlags.None;
    public bool IsWriteable => false;
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
    public abstract IMetadataTypeLite DeclaredType { get; }

    public abstract TValue GetValue(IValueFetchOptions options);

    public abstract IValueRole GetPrimaryRole(IValueFetchOptions options);

    public void SetValue(TValue value, IValueFetchOptions options) => throw ValueErrors.ReadOnlyReference("The value is read-only");
  }
}
