/*
 * Base for values providers that find typed value references for a frame and convert them into
 * client values with the injected role factory, renderers and metadata provider. Subclasses decide
 * applicability, priority and how this, locals and arguments are found. The base does the
 * conversion and handles the active exception, expression evaluation and extra values the same way
 * for every frame type. Injected members must be set before any method runs.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.Render;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Backend.CallStacks
{
  public abstract class StackFrameValuesProviderBase<TFrame, TValue>: IStackFrameValuesProvider<TFrame>
    where TValue : class
  {
    [NotNull] public ILogger Logger { get; }

    [Injected]
    [NotNull]
    public IValueRoleFactory<TValue> RoleFactory { get; protected internal set; }

    [Injected]
    [NotNull]
    public IValueRenderers<TValue> ValueRenderers { get; protected internal set; }

    [Injected]
    [NotNull]
    public MetadataLite.Services.IValueMetadataProvider<TValue> ValueMetadataProvider { get; protected internal set; }

    [Injected]
    [NotNull]
    public IFramePhysicalAdapterFactory<TFrame> FramePhysicalAdapterFactory { get; protected internal set; }

    [Injected]
    [NotNull]
    public IExpressionEvaluators<TValue> ExpressionEvaluators2 { get; protected internal set; }

    [Injected]
    [NotNull]
    public IEnumerable<IAdditionalValuesProvider> AdditionalValuesProviders { get; protected internal set; }

    public abstract int Priority { get; }

    public StackFrameValuesProviderBase([NotNull] ILogger logger)
    {
      Logger = logger;
    }

    public abstract bool IsApplicable(IStackFrame<TFrame> frame);

    public IValue GetActiveException(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      var valueReference = GetActiveExceptionReference(frame, options);
      // A null reference gives a null value without calling the converters.
      return valueReference?.ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    [CanBeNull]
    protected IValueReference<TValue> GetActiveExceptionReference(IStackFrame<TFrame> frame, IValueFetchOptions options)
      => frame.CallStack.Thread.ActiveException.CastTo<IValueReference<TValue>>();

    public IValue GetThis(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      var valueReference = GetThisReference(frame, options);
      return valueReference?.ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    [CanBeNull]
    protected abstract IValueReference<TValue> GetThisReference(IStackFrame<TFrame> frame, IPresentationOptions options);

    /// <summary>
    /// Virtual, unlike the other getters, so a subclass can replace how locals are converted.
    /// </summary>
    public virtual IEnumerable<IValue> GetLocalVariables2(IStackFrame<TFrame> frame, IPresentationOptions options)
    {
      return GetLocalVariablesReferences(frame, options).ToValues(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    public abstract IEnumerable<IValueReference<TValue>> GetLocalVariablesReferences(IStackFrame<TFrame> frame, IPresentationOptions options);

    public IEnumerable<IValue> GetArguments2(IStackFrame<TFrame> frame, IValueFetchOptions options)
    {
      return GetArgumentReferences(frame, options).ToValues(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    public abstract IEnumerable<IValueReference<TValue>> GetArgumentReferences(IStackFrame<TFrame> frame, IValueFetchOptions options);

    public IValue EvaluateExpression(IStackFrame<TFrame> frame, string expression, IEvaluationOptions options)
    {
      // Evaluation is delegated to the injected evaluators for the frame, and the raw result is
      // converted like any other reference.
      return ExpressionEvaluators2.Evaluate(frame, expression, options).ToValue(RoleFactory, ValueRenderers, ValueMetadataProvider);
    }

    public IEnumerable<IValueEntity> GetExtraFrameValues(IStackFrame<TFrame> stackFrameBase)
    {
      // Extra values from all additional providers are concatenated in provider order and produced
      // lazily as the caller enumerates; a provider with an empty sequence adds nothing.
      foreach (var additionalValuesProvider in AdditionalValuesProviders)
      {
        var locals = additionalValuesProvider.GetAdditionalLocals(stackFrameBase);
        foreach (var local in locals)
        {
          yield return local;
        }
      }
    }
  }
}
