/*
 * Describes holders for the outcome of a debugger evaluation. The non-generic view gives either a
 * success object or exception info, and both are nullable, so callers check which one is set. The
 * generic view adds a typed success record with both full and lite metadata types, the domain id,
 * a count of synthetic variables created within the call, and a settable value.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.MetadataLite.API;

#nullable enable
namespace Mono.Debugging.Backend.EvaluateResultValueTracker
{
  public interface IEvaluateResultHolder
  {
    [CanBeNull]
    object SuccessEvalResult { get; }

    ExceptionEvalInfo? ExceptionEvalResult { get; }
    
    /// <summary>
    /// Holds the exception thrown by the evaluation, and its Deconstruct returns that same
    /// exception.
    /// </summary>
    public record struct ExceptionEvalInfo
    {
      public ExceptionEvalInfo(System.Exception EvalException)
      {
        this.EvalException = EvalException;
      }
      public readonly void Deconstruct(out System.Exception EvalException)
      {
        EvalException = this.EvalException;
      }

      public System.Exception EvalException { get; set; }
    }
  }
  
  public interface IEvaluateResultHolder<TValue> : IEvaluateResultHolder
  {
    /// <summary>
    /// Hides the base object-typed property with a typed nullable record, while the base property
    /// stays reachable through the non-generic interface.
    /// </summary>
    new SuccessEvalInfo? SuccessEvalResult { get; }
    int CreatedSyntheticVariablesCountWithinCall { get; }
    ulong DomainId { get; }
    IValue<TValue> Value { get; set; }

    /// <summary>
    /// Deconstruct yields the value, the full metadata type and the lite type in constructor order.
    /// </summary>
    public record struct SuccessEvalInfo
    {
      public SuccessEvalInfo(TValue EvalSuccessValue,
                             JetBrains.Metadata.Reader.API.IMetadataType EvalSuccessType,
                             IMetadataTypeLite TypeLite)
      {
        this.EvalSuccessValue = EvalSuccessValue;
        this.EvalSuccessType = EvalSuccessType;
        this.TypeLite = TypeLite;
      }
      public readonly void Deconstruct(out TValue EvalSuccessValue, out JetBrains.Metadata.Reader.API.IMetadataType EvalSuccessType, out IMetadataTypeLite TypeLite)
      {
        EvalSuccessValue = this.EvalSuccessValue;
        EvalSuccessType = this.EvalSuccessType;
        TypeLite = this.TypeLite;
      }

      public TValue EvalSuccessValue { get; set; }

      public JetBrains.Metadata.Reader.API.IMetadataType EvalSuccessType { get; set; }

      public IMetadataTypeLite TypeLite { get; set; }
    }
  }
}
#nullable restore
