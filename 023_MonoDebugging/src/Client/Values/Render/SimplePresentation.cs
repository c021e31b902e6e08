/*
 * Holds one value's presentation: its parts, flags saying whether presenting succeeded, value
 * flags, the type and, for successes, an optional primitive value. Static factories cover the
 * usual cases: successes, plain errors that have no children, and errors built from evaluator
 * exceptions, whose value flags tell whether a real debuggee exception object exists.
 * DisabledToInvokeMethodPresentation keeps the title of the method whose evaluation is disabled.
 * AggregatedPresentation joins several presentations into one, keeping the first failing
 * presentation's flags and cutting the text at the ellipsize length. Extra data, such as whether a
 * presentation can be detailed, is stored in the per-instance user data holder.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Special;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Client.Values.Render;

public class SimplePresentation : IValuePresentation
{
  /// <summary>
  /// One shared instance with no parts and Success flags.
  /// </summary>
  public static readonly IValuePresentation EmptyPresentation =
    Create(ImmutableArray<ValuePresentationPart>.Empty, PresentationFlags.Success);
  
  /// <summary>
  /// Extra data keyed by Key, such as PresentationCanBeDetailed or the info stored by
  /// CreateEvaluatorErrorWithAdditionalInfo.
  /// </summary>
  public readonly IUserDataHolder UserDataHolder = new UserDataHolder();

  /// <summary>
  /// The single part becomes a one-part array through PresentationBuilder's implicit conversion.
  /// </summary>
  protected SimplePresentation(ValuePresentationPart singlePart, PresentationFlags presentationFlags,
    ValueFlags flags = ValueFlags.None, [CanBeNull] IMetadataTypeLite type = null) :
    this(PresentationBuilder.New(singlePart), presentationFlags, flags, type)
  {
  }

  protected SimplePresentation(ImmutableArray<ValuePresentationPart> parts, PresentationFlags presentationFlags,
    ValueFlags flags = ValueFlags.None, [CanBeNull] IMetadataTypeLite type = null)
  {
    Value = parts;
    Type = type;
    PresentationFlags = presentationFlags;
    Flags = flags;
  }

  public ImmutableArray<ValuePresentationPart> Value { get; }
  /// <summary>
  /// Parts are joined with no separator and their kinds are dropped, so parts "{", "Point" and "}"
  /// display as "{Point}".
  /// </summary>
  public string DisplayValue => string.Join(string.Empty, Value.Select(part => part.Value));
  public IMetadataTypeLite Type { get; }
  public PresentationFlags PresentationFlags { get; }
  public ValueFlags Flags { get; }

  /// <summary>
  /// Set only by the CreateSuccess factories through object initializers; stays null for every
  /// other factory.
  /// </summary>
  public object PrimitiveValue { get; private set; }

  /// <summary>
  /// A null presentationFlags means Success, so callers only pass flags for failures.
  /// </summary>
  public static SimplePresentation Create(ImmutableArray<ValuePresentationPart> parts,
    PresentationFlags? presentationFlags = null, ValueFlags flags = ValueFlags.None,
    IMetadataTypeLite type = null) =>
    new SimplePresentation(parts, presentationFlags ?? PresentationFlags.Success, flags, type);

  public static SimplePresentation Create(ValuePresentationPart singlePart,
    PresentationFlags? presentationFlags = null, ValueFlags flags = ValueFlags.None,
    IMetadataTypeLite type = null) =>
    new SimplePresentation(singlePart, presentationFlags ?? PresentationFlags.Success, flags, type);

  public static IValuePresentation CreateSimple([NotNull] PresentationBuilder presentationBuilder) =>
    Create(presentationBuilder, flags: ValueFlags.None);

  public static IValuePresentation CreateSuccess(PresentationBuilder presentationBuilder,
    ValueFlags flags, IMetadataTypeLite type, [CanBeNull] object primitiveValue = null)
  {
    return new SimplePresentation(presentationBuilder, PresentationFlags.Success, flags, type)
    {
      PrimitiveValue = primitiveValue
    };
  }

  public static IValuePresentation CreateSuccess(ValuePresentationPart part, ValueFlags flags,
    IMetadataTypeLite type, [CanBeNull] object primitiveValue = null)
  {
    return new SimplePresentation(part, PresentationFlags.Success, flags, type)
    {
      PrimitiveValue = primitiveValue
    };
  }

  public static IValuePresentation CreateSuccess(ImmutableArray<ValuePresentationPart> valuePresentationParts,
    ValueFlags flags, IMetadataTypeLite type, [CanBeNull] object primitiveValue = null)
  {
    return new SimplePresentation(valuePresentationParts, PresentationFlags.Success, flags, type)
    {
      PrimitiveValue = primitiveValue
    };
  }

  /// <summary>
  /// canBeDetailed is stored as a shared boxed boolean under PresentationCanBeDetailed, so readers
  /// get an object and must unbox it.
  /// </summary>
  public static IValuePresentation CreateSuccessWithCanBeDetailed(ImmutableArray<ValuePresentationPart>
    valuePresentationParts,
    ValueFlags flags, IMetadataTypeLite type, bool canBeDetailed, [CanBeNull] object primitiveValue = null)
  {
    var data = new SimplePresentation(valuePresentationParts, PresentationFlags.Success, flags, type)
    {
      PrimitiveValue = primitiveValue
    };
    data.UserDataHolder.PutData(PresentationCanBeDetailed,
      canBeDetailed ? (object)BooleanBoxes.True : (object)BooleanBoxes.False);

    return data;
  }

  /// <summary>
  /// The presentation's value flags follow HasRealExceptionObject, which
  /// EvaluatorExceptionThrownException sets to true.
  /// </summary>
  public static SimplePresentation CreateEvaluationException(
    [NotNull] EvaluatorExceptionThrownExceptionBase exceptionBase)
  {
    return CreateEvaluatorError(exceptionBase, hasRealExceptionObject: exceptionBase.HasRealExceptionObject);
  }

  /// <summary>
  /// Errors always carry NoChildren so the tree offers no expansion; additionalFlags are OR'd on
  /// top.
  /// </summary>
  public static SimplePresentation CreateError(string message, ValueFlags additionalFlags = ValueFlags.None) =>
    Create(
      ValuePresentationPart.Error(message),
      PresentationFlags.Error,
      ValueFlags.NoChildren | additionalFlags);

  /// <summary>
  /// Builds the evaluator error, then puts info under key in its user data holder before returning
  /// it.
  /// </summary>
  [NotNull]
  [Pure]
  public static SimplePresentation CreateEvaluatorErrorWithAdditionalInfo<T>([NotNull] EvaluatorException exception,
    [NotNull] Key<T> key, [NotNull] T info) where T : class =>
    CreateEvaluatorError(exception).With(x => x.UserDataHolder.PutData(key, info));

  /// <summary>
  /// Adds UnreachableSnapshotValue to the NoChildren an error already has.
  /// </summary>
  public static SimplePresentation CreateUnreachableError(string message) =>
    CreateError(message, additionalFlags: ValueFlags.UnreachableSnapshotValue);

  /// <summary>
  /// Message text, its kind and the presentation flags all come from the exception. With the
  /// default false, the value is marked IsGeneratedException rather than HasRealException.
  /// </summary>
  public static SimplePresentation CreateEvaluatorError(EvaluatorException ex, bool hasRealExceptionObject = false) =>
    Create(
      new ValuePresentationPart(ex.Message, ex.MessagePresentationKind),
      ex.PresentationFlags,
      flags: hasRealExceptionObject
        ? ValueFlags.HasRealException
        : ValueFlags.IsGeneratedException
      );

  /// <summary>
  /// Written by CreateSuccessWithCanBeDetailed.
  /// </summary>
  public static Key<object> PresentationCanBeDetailed = new Key<object>("SimplePresentation_PresentationCanBeDetailed");
}

/// <summary>
/// Keeps the disabled method's title next to the message, so the presentation can say which method
/// to enable.
/// </summary>
public class DisabledToInvokeMethodPresentation : SimplePresentation
{
  public readonly string DisabledMethodTitle;

  protected DisabledToInvokeMethodPresentation(string disabledMethodTitle, ValuePresentationPart singlePart,
    PresentationFlags presentationFlags) : base(singlePart, presentationFlags)
  {
    DisabledMethodTitle = disabledMethodTitle;
  }

  public static IValuePresentation CreateMethodDisabledToInvoke(IPresentationOptions options,
    AttemptToInvokeDisabledMethodException exception)
  {
    // The message names the method only when PresentDisabledMethodWithTitle is set; its kind and
    // flags come from the exception either way.
    var errorMessage = new ValuePresentationPart(
      options.PresentDisabledMethodWithTitle
        ? $"Evaluation of {exception.MethodTitle} is disabled. Use context menu to enable"
        : "Evaluation disabled. Use context menu to enable",
      exception.MessagePresentationKind);

    return new DisabledToInvokeMethodPresentation(exception.MethodTitle, errorMessage, exception.PresentationFlags);
  }
}

public class AggregatedPresentation : SimplePresentation
{
  public IReadOnlyList<IValuePresentation> ValuePresentations { get; }

  /// <summary>
  /// The parts and combined flags are computed in the base constructor call; the truncation result
  /// is discarded.
  /// </summary>
  public AggregatedPresentation(IReadOnlyList<IValuePresentation> valuePresentations, IPresentationOptions options)
    : base(GetValuePresentationParts(valuePresentations, options, out _, out var presentationFlags), presentationFlags) =>
    ValuePresentations = valuePresentations;

  /// <summary>
  /// Walks every part of every presentation in order, escaping each part's text and keeping its
  /// kind. When ellipsizing, each part is offered only the budget left, which is EllipsizedLength
  /// minus the characters already taken.
  /// </summary>
  private static ImmutableArray<ValuePresentationPart> GetValuePresentationParts(
    IEnumerable<IValuePresentation> presentations,
    IPresentationOptions options, out bool truncated, out PresentationFlags presentationFlags)
  {
    var result = ImmutableArray<ValuePresentationPart>.Empty;
    truncated = false;
    presentationFlags = PresentationFlags.Success;

    var curStrLength = 0;
    foreach (var x in presentations)
    {
      // Only the first non-Success flags are kept; for Success, Error and Exception in turn, the
      // result is Error.
      if (x.PresentationFlags != PresentationFlags.Success && presentationFlags == PresentationFlags.Success)
        presentationFlags = x.PresentationFlags;

      foreach (var parts in x.Value)
      {
        if (options.EllipsizeStrings)
        {
          // Example: with EllipsizedLength 10 and a first part of 6 characters, the second part
          // gets a budget of 4. If that cut is reported, the cut text is added and the method
          // returns at once, so later parts are dropped and the flags of later presentations are
          // never read.
          var (value, res) =
            PresentationUtil.TruncateIfNeeded(parts.Value, options.EllipsizedLength - curStrLength, true);
          if (res)
          {
            truncated = true;
            return result.Add(new ValuePresentationPart(
              DisplayStringUtil.EscapeStringIfNeeded(value, options), parts.Kind));
          }
          
          // Counts the raw length before escaping, so escape characters do not use up the budget.
          curStrLength += parts.Value.Length;
        }

        result = result.Add(new ValuePresentationPart(
          DisplayStringUtil.EscapeStringIfNeeded(parts.Value, options), parts.Kind));
      }
    }

    return result;
  }

  /// <summary>
  /// Checks every presentation's own flags, including presentations whose parts were dropped by
  /// truncation.
  /// </summary>
  public bool IsSuccess => ValuePresentations.All(x => x.PresentationFlags == PresentationFlags.Success);
}
