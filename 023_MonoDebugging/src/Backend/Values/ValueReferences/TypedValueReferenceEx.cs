/*
 * Extension methods that view a value reference as a specific typed decorator (Task, async method
 * builders, state machines and boxes, lists and others) by checking its object role. Each helper
 * forwards to one of three base methods. AsTypedObject throws a value error on a mismatch.
 * AsTypedObjectSafe returns null instead. AsTypedObjectSafeNoThrow also returns null but obtains
 * the role through AsObjectNoThrow rather than AsObjectSafe. No decorator is built here, so a
 * helper only succeeds when the role already is that decorator type.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.List;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public static class TypedValueReferenceEx
  {
    #region Task

    /// <summary>
    /// Returns null when the reference's object role is missing or is not a Task decorator.
    /// </summary>
    [CanBeNull]
    public static TaskDecorator<TValue> AsTaskSafe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafe<TaskDecorator<TValue>, TValue>(options);

    /// <summary>
    /// Throws a value error naming both types when the object role is not a Task decorator.
    /// </summary>
    [NotNull]
    public static TaskDecorator<TValue> AsTask<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObject<TaskDecorator<TValue>, TValue>(options);

    #endregion

    #region AsyncTaskMethodBuilder

    /// <summary>
    /// Null when the role is not the non-generic builder decorator.
    /// </summary>
    [CanBeNull]
    public static AsyncTaskMethodBuilderDecorator<TValue> AsAsyncTaskMethodBuilderSafe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafe<AsyncTaskMethodBuilderDecorator<TValue>, TValue>(options);

    /// <summary>
    /// Throwing form of the non-generic builder conversion.
    /// </summary>
    [NotNull]
    public static AsyncTaskMethodBuilderDecorator<TValue> AsAsyncTaskMethodBuilder<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObject<AsyncTaskMethodBuilderDecorator<TValue>, TValue>(options);

    #endregion

    #region AsyncTaskMethodBuilder<TResult>

    /// <summary>
    /// Targets the decorator for the generic builder, AsyncTaskMethodBuilder&lt;TResult&gt;;
    /// returns null on mismatch.
    /// </summary>
    [CanBeNull]
    public static AsyncTaskMethodBuilder1Decorator<TValue> AsAsyncTaskMethodBuilder1Safe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafe<AsyncTaskMethodBuilder1Decorator<TValue>, TValue>(options);

    /// <summary>
    /// Throwing form for the generic builder decorator.
    /// </summary>
    [NotNull]
    public static AsyncTaskMethodBuilder1Decorator<TValue> AsAsyncTaskMethodBuilder1<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObject<AsyncTaskMethodBuilder1Decorator<TValue>, TValue>(options);

    #endregion

    #region AsyncStateMachineDecorator

    /// <summary>
    /// Null when the role is not an async state machine decorator.
    /// </summary>
    [CanBeNull]
    public static AsyncStateMachineDecorator<TValue> AsStateMachineSafe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafe<AsyncStateMachineDecorator<TValue>, TValue>(options);

    /// <summary>
    /// Throwing form for the async state machine decorator.
    /// </summary>
    [NotNull]
    public static AsyncStateMachineDecorator<TValue> AsStateMachine<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObject<AsyncStateMachineDecorator<TValue>, TValue>(options);

    #endregion

    /// <summary>
    /// Only a null-returning form is provided for the async iterator state machine decorator.
    /// </summary>
    [CanBeNull]
    public static AsyncIteratorStateMachineDecorator<TValue> AsIteratorStateMachineSafe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options) where TValue : class =>
      valueReference.AsTypedObjectSafe<AsyncIteratorStateMachineDecorator<TValue>, TValue>(options);

    #region AsyncStateMachineBoxDecorator

    /// <summary>
    /// Null-returning form for the state machine box decorator, with the role obtained through
    /// AsObjectSafe.
    /// </summary>
    [CanBeNull]
    public static AsyncStateMachineBoxDecorator<TValue> AsStateMachineBoxSafe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafe<AsyncStateMachineBoxDecorator<TValue>, TValue>(options);

    #endregion
    #region ManualResetEventSlimDecorator
    
    /// <summary>
    /// Gets the role through AsObjectNoThrow and returns null when it is not a ManualResetEventSlim
    /// decorator.
    /// </summary>
    [CanBeNull]
    public static ManualResetEventSlimDecorator<TValue> AsManualResetEventSlimSafeNoThrow<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafeNoThrow<ManualResetEventSlimDecorator<TValue>, TValue>(options);

    #endregion
    #region AsyncStateMachineBoxDecorator

    /// <summary>
    /// Same box decorator as AsStateMachineBoxSafe, but the role is obtained through
    /// AsObjectNoThrow.
    /// </summary>
    [CanBeNull]
    public static AsyncStateMachineBoxDecorator<TValue> AsStateMachineBoxSafeNoThrow<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafeNoThrow<AsyncStateMachineBoxDecorator<TValue>, TValue>(options);

    #endregion
    #region MoveNextRunnerDecorator

    /// <summary>
    /// Returns null when the role obtained through AsObjectNoThrow is not a MoveNextRunner
    /// decorator.
    /// </summary>
    [CanBeNull]
    public static MoveNextRunnerDecorator<TValue> AsMoveNextRunnerSafeNoThrow<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafeNoThrow<MoveNextRunnerDecorator<TValue>, TValue>(options);

    #endregion

    #region List decorators

    /// <summary>
    /// Throwing form for the list decorator.
    /// </summary>
    [NotNull]
    public static ListDecorator<TValue> AsList<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObject<ListDecorator<TValue>, TValue>(options);

    /// <summary>
    /// Null-returning form for the list decorator.
    /// </summary>
    [CanBeNull]
    public static ListDecorator<TValue> AsListSafe<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObjectSafe<ListDecorator<TValue>, TValue>(options);

    #endregion

    #region ManualResetValueTaskSourceCore decorators

    /// <summary>
    /// Forwards to the throwing AsTypedObject, so a mismatch raises a value error rather than
    /// returning null.
    /// </summary>
    [CanBeNull]
    public static ManualResetValueTaskSourceCoreDecorator<TValue> AsManualResetValueTaskSourceCore<TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where TValue : class =>
      valueReference.AsTypedObject<ManualResetValueTaskSourceCoreDecorator<TValue>, TValue>(options);

    #endregion

    #region Base methods

    [NotNull]
    public static T AsTypedObject<T, TValue>([NotNull] this IValueReference<TValue> valueReference,
                                             [NotNull] IValueFetchOptions options)
      where T : class where TValue : class
    {
      // The role may be null here, and the type test below fails for null just as for a wrong
      // type.
      var objectRole = valueReference.AsObjectSafe(options);
      if (!(objectRole is T typedValue))
        throw ValueErrors.ValueError(string.Format(
                                       "The value of type = {0} cannot be casted to = {1}",
                                       objectRole?.Type.FullName,
                                       typeof(T)));
      return typedValue;
    }

    [CanBeNull]
    public static T AsTypedObjectSafe<T, TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where T : class where TValue : class =>
      valueReference.AsObjectSafe(options) as T;
    
    [CanBeNull]
    public static T AsTypedObjectSafeNoThrow<T, TValue>(
      [NotNull] this IValueReference<TValue> valueReference, [NotNull] IValueFetchOptions options)
      where T : class where TValue : class =>
      valueReference.AsObjectNoThrow(options) as T;
    #endregion
  }
}
