/*
 * Records the outcome of an immediate evaluation in the session's ImmediateEvaluateResultHolder.
 * Track picks how to read the raw value and its metadata type from the kind of value reference. IL
 * expression references give their return type directly. NRefactory references resolve the type
 * through a chain of fallbacks. On success the holder gets a SuccessEvalInfo and its exception
 * slot is cleared. On a failure inside the try it gets an ExceptionEvalInfo and its success slot
 * is cleared. Any other reference kind clears both slots, so at most one slot is set after a call.
 */
using System;
using JetBrains.Diagnostics;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.EvaluateResultValueTracker
{
  /// <summary>
  /// Generic over the raw value type TValue; the value references it reads return TValue from
  /// GetValue.
  /// </summary>
  public class BaseEvaluateResultTracker<TValue> : IEvaluateResultTracker
    where TValue : class
  {
    protected readonly ILogger myLogger;

    protected BaseEvaluateResultTracker(ILogger logger)
    {
      myLogger = logger;
    }

    /// <summary>
    /// The holder this tracker writes into. Track requires the session's holder to be exactly this
    /// nested type and throws otherwise.
    /// </summary>
    protected class EvaluateResultHolder : IEvaluateResultHolder<TValue>
    {
      /// <inheritdoc />
      object IEvaluateResultHolder.SuccessEvalResult => SuccessEvalResult;


      /// <inheritdoc />
      public IEvaluateResultHolder<TValue>.SuccessEvalInfo? SuccessEvalResult { get; set; }

      /// <inheritdoc />
      public IEvaluateResultHolder.ExceptionEvalInfo? ExceptionEvalResult { get; set; }

      /// <inheritdoc />
      public int CreatedSyntheticVariablesCountWithinCall { get; set; }

      /// <summary>
      /// App domain of the stack frame in which the value was tracked.
      /// </summary>
      public ulong DomainId { get; set; }

      /// <summary>
      /// The last tracked value. It is set before its result is computed, so it is kept even when
      /// computing the result fails.
      /// </summary>
      public IValue<TValue> Value { get; set; }
    }

    /// <summary>
    /// Casts the lite type to JetMetadataTypeLite to reach the full metadata type. Any other
    /// implementation, or a null input, throws here; Track catches that and falls back to an
    /// undecoded type. The method is virtual, so subclasses can convert other lite type kinds.
    /// </summary>
    public virtual IMetadataType ToMetadataType(IMetadataTypeLite typeLite)
    {
      return ((JetMetadataTypeLite)typeLite).MetadataType;
    }

    [Injected] protected IValueMetadataProvider<TValue> ValueMetadataProvider { get; set; }

    /// <inheritdoc />
    public void Track(IStackFrame stackFrame,
                      IValue valueEntity,
                      int createdSyntheticsWithinCall,
                      IValueFetchOptions valueFetchOptions)
    {
      // One holder per session is shared by every call; a holder of another type is reported as an
      // error before anything is written.
      var holder = stackFrame.DebuggerSession.ImmediateEvaluateResultHolder as EvaluateResultHolder;
      if (holder == null)
        throw new InvalidOperationException("Unable to set tracking values to ImmediateEvaluateResultHolder");

      try
      {
        // The cast throws when valueEntity is not an IValue<TValue>. The catch-all below records
        // that as an exception result.
        holder.Value = (IValue<TValue>)valueEntity;

        IMetadataType valueType = null;
        IMetadataTypeLite typeLite = null;
        TValue value;
        switch (valueEntity)
        {
          // IL expression references carry their own return type, so no type lookup is needed.
          case IValue<TValue> valueT
            when valueT.ValueReference is ILExpressionValueReference<TValue> ilExpressionValueReference:
            {
              value = ilExpressionValueReference.GetValue(valueFetchOptions);
              valueType = ilExpressionValueReference.ReturnType;
              typeLite = valueType.ToLite();
              break;
            }
          case IValue<TValue> valueT
            when valueT.ValueReference is NRefactoryValueReference<TValue> nRefactoryValueReference:
            {
              value = nRefactoryValueReference.GetValue(valueFetchOptions);
              // Resolving the declared type may fail. When it fails or yields nothing, typeLite
              // stays null and the next fallback runs.
              myLogger.CatchWarn(() =>
              {
                typeLite = ValueReferenceEx.GetValueType(nRefactoryValueReference, valueFetchOptions, ValueMetadataProvider);
              });
              if (typeLite == null)
              {
                myLogger.CatchWarn(() =>
                {
                  // Second fallback: the Object known type for the frame's app domain.
                  typeLite = ((TypeUniverseBase<TValue>)stackFrame.DebuggerSession.TypeUniverse).KnownTypes
                    .ForDomain(stackFrame.GetAppDomainId())
                    .Object
                    .ReifiedType
                    .MetadataType;
                });
              }
              // If typeLite is still null, or is a kind the conversion cannot handle, the
              // conversion throws. An undecoded type is then used, and typeLite is rebuilt from it
              // so the pair stays consistent.
              try
              {
                valueType = ToMetadataType(typeLite);
              }
              catch
              {
                valueType = MetadataTypeFactory.CreateUndecodedType();
                typeLite = valueType.ToLite();
              }
              break;
            }
          // Other reference kinds return early. The holder then keeps no result for the new value.
          default:
            holder.CreatedSyntheticVariablesCountWithinCall = createdSyntheticsWithinCall;
            holder.DomainId = stackFrame.GetAppDomainId();
            holder.SuccessEvalResult = null;
            holder.ExceptionEvalResult = null;
            return;
        }

        // These two are written only after the value was read. A failure earlier in the try leaves
        // them holding the previous call's values.
        holder.CreatedSyntheticVariablesCountWithinCall = createdSyntheticsWithinCall;
        holder.DomainId = stackFrame.GetAppDomainId();

        holder.SuccessEvalResult = new IEvaluateResultHolder<TValue>.SuccessEvalInfo(value, valueType, typeLite);
        holder.ExceptionEvalResult = null;
      }
      catch (EvaluatorExceptionThrownException<TValue> ex)
      {
        // Each catch records the exception and clears the success slot; the catches differ only in
        // which ExceptionEvalInfo constructor overload is chosen.
        holder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(ex);
        holder.SuccessEvalResult = null;
      }
      catch (EvaluatorExceptionThrownExceptionBase exceptionBase)
      {
        holder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(exceptionBase);
        holder.SuccessEvalResult = null;
      }
      catch (ExpressionCompilationException ex)
      {
        holder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(ex);
        holder.SuccessEvalResult = null;
      }
      catch (Exception ex)
      {
        // Catch-all for every other failure, such as the invalid cast above, so errors inside the
        // try do not reach the caller.
        holder.ExceptionEvalResult = new IEvaluateResultHolder.ExceptionEvalInfo(ex);
        holder.SuccessEvalResult = null;
      }
    }
  }
}
