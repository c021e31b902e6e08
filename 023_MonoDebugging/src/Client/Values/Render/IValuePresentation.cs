using System.Collections.Immutable;
using JetBrains.Annotations;
using Mono.Debugging.Backend;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.Values.Render
{
  public interface IValuePresentation
  {
    /// <summary>
    /// The value as ordered parts; DisplayValue gives the same value as flat text.
    /// </summary>
    ImmutableArray<ValuePresentationPart> Value { get; }
    string DisplayValue { get; }
    [CanBeNull]
    IMetadataTypeLite Type { get; }
    PresentationFlags PresentationFlags { get; }
    ValueFlags Flags { get; }

    [CanBeNull]
    public object PrimitiveValue { get; }
  }
  
  public enum PresentationKind
  {
    // All ok
    Success,

    // Failed to load value for some reason, but still can show some info
    FailedObject,

    // Just an info message, no value is expected
    InfoObject
  }

  /// <summary>
  /// Outcome of an evaluation, kept for statistics; it is separate from PresentationKind.
  /// </summary>
  public enum StatisticsKind
  {
    Success,
    ExceptionIsThrown,
    Error,
    NotSupported,
    TargetInvokeDisabled,
    CrossThreadDependencyRejected,
    MethodDisabledToInvoke
  }
}
