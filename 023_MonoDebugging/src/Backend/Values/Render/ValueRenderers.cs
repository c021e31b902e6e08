/*
 * Builds debugger display text for values by trying pluggable key presenters, value presenters and
 * children renderers in a fixed order. The first one that is applicable handles the request.
 * Failures are turned into error or exception presentations and stub values instead of being
 * thrown to the caller. During one PresentValue or GetChildren call, every presenter consulted
 * shares a per-thread user data holder. Nested calls on the same thread reuse that holder, and
 * only the outermost call clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values.Render.ChildrenRenderers;
using Mono.Debugging.Backend.Values.Render.KeyPresenters;
using Mono.Debugging.Backend.Values.Render.ValuePresenters;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Backend.Values.Render
{
  /// <summary>
  /// Session component that dispatches rendering requests to the ordered presenter and renderer
  /// lists it receives at construction.
  /// </summary>
  [DebuggerSessionComponent]
  internal class ValueRenderers<TValue> : IValueRenderers<TValue>
    where TValue : class
  {
    private readonly ILogger myLogger;

    private IReadOnlyList<IValueKeyPresenter<TValue>> KeyPresenters { get; }

    private IReadOnlyList<IValuePresenter<TValue>> ValuePresenters { get; }

    private IReadOnlyList<IChildrenRenderer<TValue>> ChildrenRenderers { get; }

    [Injected]
    public IValueRoleFactory<TValue> RoleFactory { get; [UsedImplicitly] protected internal set; }

    [Injected]
    public IValueMetadataProvider<TValue> MetadataProvider { get; [UsedImplicitly] protected internal set; }

    /// <summary>
    /// Holds the data holder that presenters share during one call on a thread. It is null between
    /// outermost calls, and HolderCookie fills and clears it.
    /// </summary>
    private readonly ThreadLocal<IUserDataHolder> myUserDataHolder = new ThreadLocal<IUserDataHolder>();

    public ValueRenderers(IEnumerable<IValueKeyPresenter<TValue>> keyPresenters,
      IEnumerable<IValuePresenter<TValue>> valuePresenters, IEnumerable<IChildrenRenderer<TValue>> childrenRenderers, ILogger logger, Lifetime lifetime)
    {
      myLogger = logger;
      // Each list is sorted once with FromHighToLowPriority, and the loops below try entries in
      // that order, so an entry earlier in the list wins over later applicable ones.
      ValuePresenters = valuePresenters.FromHighToLowPriority().ToList();
      KeyPresenters = keyPresenters.FromHighToLowPriority().ToList();
      ChildrenRenderers = childrenRenderers.FromHighToLowPriority().ToList();

      // The thread-local is disposed when the lifetime ends, so the renderer must not be used
      // after that.
      lifetime.AddDispose(myUserDataHolder);
    }

    public IValueKeyPresentation PresentKey([NotNull] IValueReference<TValue> valueReference, IPresentationOptions options, CancellationToken token)
    {
      // Having no presenter at all is treated as a setup error and throws before the try block, so
      // it is not turned into a fallback presentation.
      var applicableKeyPresenter = KeyPresenters.Find(valueReference, options) ?? throw new InvalidOperationException("No presenter found");
      try
      {
        token.ThrowIfCancellationRequested();

        return applicableKeyPresenter.PresentKey(valueReference, options, token);
      }
      catch (Exception e) when (e is not OperationCanceledException)
      {
        myLogger.Error(e, $"Failed to present key of {valueReference} using presenter {applicableKeyPresenter}");
        // When the chosen presenter fails, the key falls back to the reference's own default name,
        // origin, flags and declared type. Cancellation is still rethrown.
        return new ValueKeyPresentation(valueReference.DefaultName, valueReference.OriginKind, valueReference.DefaultFlags, valueReference.DeclaredType);
      }
    }

    public IValuePresentation PresentValue(IValue<TValue> value, IPresentationOptions options, CancellationToken token)
    {
      IValueRole instanceRole;
      IMetadataTypeLite instanceType;
      // Resolving the primary role can run evaluation, so each failure kind here is mapped to its
      // own presentation and nothing is thrown. Any other exception is logged and shown as a plain
      // error.
      try
      {
        instanceRole = value.GetPrimaryRole(options);
        instanceType = instanceRole.ReifiedType.MetadataType;
      }
      catch (EvaluatorExceptionThrownExceptionBase ex)
      {
        return SimplePresentation.CreateEvaluationException(ex);
      }
      catch (ValueException ve)
      {
        return SimplePresentation.CreateError(ve.Message);
      }
      catch (AttemptToInvokeDisabledMethodException am)
      {
        return DisabledToInvokeMethodPresentation.CreateMethodDisabledToInvoke(options, am);
      }
      catch (ExpressionCompilationException compilationException)
      {
        return SimplePresentation.CreateEvaluatorErrorWithAdditionalInfo(compilationException,
          ExpressionCompilationException.CompilationException, compilationException.Result);
      }
      catch (EvaluatorException ein)
      {
        return SimplePresentation.CreateEvaluatorError(ein);
      }
      catch (Exception e)
      {
        myLogger.Error(e, $"Exception is thrown when trying to get primary role for {value.ValueReference}");
        return SimplePresentation.CreateError(e.Message);
      }

      // The cookie is taken only after the role is resolved and is disposed when the method
      // returns, which resets the holder only if this call created it.
      using var cookie = GetHolderCookie();
      foreach (var presenter in ValuePresenters)
      {
        token.ThrowIfCancellationRequested();
        if (presenter.IsApplicable(instanceRole, instanceType, options, cookie.Holder))
        {
          try
          {
            var presentation = presenter.PresentValue(instanceRole, instanceType, options, cookie.Holder, token);
            // A null result is not treated as success, so the loop moves on to the next applicable
            // presenter.
            if (presentation != null) return presentation;
          }
          catch (ValueException ve)
          {
            // This exception shoudn't leak from here but must be thrown
            // everywhere else (from SDB API) to establish valid bahaviour
            return SimplePresentation.CreateError(ve.Message);
          }
          catch (EvaluatorException ein)
          {
            return SimplePresentation.CreateEvaluatorError(ein);
          }
          catch (Exception e) when (!e.IsOperationCanceled())
          {
            // Unexpected failures are only logged, and the next applicable presenter gets a
            // chance. Cancellation is excluded so it still propagates to the caller.
            myLogger.Error(e, $"Presenter {presenter} thrown an exception. Trying the next one.");
          }
        }
      }
      // This point is reached only when every presenter was inapplicable, returned null or failed
      // with an exception that was logged.
      var message = $"No presenters found for the value role {instanceRole}";
      myLogger.Error(message);
      return SimplePresentation.CreateError(message);
    }

    public IValueEntity GetValueStubForException(Exception e, [CanBeNull] string name, IStackFrame frame)
    {
      // Cases are tested from top to bottom and the first match wins. The result is always a value
      // entity, so a failed evaluation can be listed like a normal child.
      switch (e)
      {
        case EvaluatorExceptionThrownException<TValue> realException:
          // The thrown exception object is wrapped as a real value named after Exception with the
          // ExceptionObject origin, so the user can expand and inspect it like any other value.
          return new RealExceptionStubValue(
            exceptionValue: new Value<TValue>(
              new SimpleValueReference<TValue>(
                realException.Exception,
                null,
                nameof(Exception),
                ValueOriginKind.ExceptionObject,
                ValueFlags.None,
                frame,
                RoleFactory),
              RoleFactory,
              this,
              MetadataProvider),
            exceptionTypeName: realException.ExceptionTypeName, name);
        case SyntheticEvaluatorExceptionThrownException synthetic:
          return new SyntheticExceptionStubValue(synthetic.ExceptionTypeName, name, synthetic.Message);
        case EvaluatorException valueIsNotEvaluatedException:
          // An evaluator exception keeps its own presentation flags and message kind, so it can
          // appear as a comment instead of an error.
          return new ErrorStubValue(name, e.Message, valueIsNotEvaluatedException.PresentationFlags,
            valueIsNotEvaluatedException.MessagePresentationKind);
        case ValueException or OperationCanceledException:
          return new ErrorStubValue(name, e.Message, PresentationFlags.Error, StringPresentationKind.Error);
        default:
          myLogger.Error(e, "Unexpected exception is thrown");
          return new ErrorStubValue(name, e.Message, PresentationFlags.Error, StringPresentationKind.Error);
      }
    }

    public IEnumerable<IValueEntity> GetChildren(IValue<TValue> value, IPresentationOptions options,
      CancellationToken token)
    {
      // Format specifiers are kept only while an evaluation is being handled and are cleared for
      // children otherwise. The override is applied before the role is fetched, so the role sees
      // the adjusted options.
      var formatSpecifiers = token.IsHandlingEvaluation() ? options.FormatSpecifiers : null;
      options = options.WithOverridden(o => { o.FormatSpecifiers = formatSpecifiers; });
      // As an iterator, this method does no work until the result is enumerated. Exceptions from
      // role resolution or renderers are not caught here and reach the enumerating caller.
      var instanceRole = value.GetPrimaryRole(options);
      var instanceType = instanceRole.ReifiedType.MetadataType;
      using var cookie = GetHolderCookie();
      foreach (var renderer in ChildrenRenderers)
      {
        token.ThrowIfCancellationRequested();
        if (renderer.IsApplicable(instanceRole, instanceType, options, cookie.Holder))
        {
          // Only the first applicable renderer supplies children. The cookie stays alive until
          // enumeration ends or the enumerator is disposed. If no renderer applies, the sequence
          // is empty.
          foreach (var element in renderer.GetChildren(instanceRole, instanceType, options, cookie.Holder, token))
            yield return element;
          yield break;
        }
      }
    }

    private HolderCookie GetHolderCookie() => new(myUserDataHolder);

    /// <summary>
    /// Wraps a real exception value and forwards everything to it, but shows the name of the failed
    /// entry instead.
    /// </summary>
    private class RealExceptionStubValue : IExceptionStubValue
    {
      private readonly IValue myExceptionValue;
      private readonly string myName;

      public RealExceptionStubValue(IValue exceptionValue, string exceptionTypeName, string name)
      {
        ExceptionTypeName = exceptionTypeName;
        myExceptionValue = exceptionValue;
        myName = name;
      }

      public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
      {
        var presentation = myExceptionValue.GetKeyPresentation(options, token);
        // Origin, flags, declared type and parent tag come from the exception value; only the name
        // is replaced.
        return new ValueKeyPresentation(myName, presentation.ValueOriginKind, presentation.Flags, presentation.DeclaredType, presentation.ParentTag);
      }

      public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
      {
        var presentation = myExceptionValue.GetValuePresentation(options, token);
        // The exception's own text and value flags are kept, and the presentation is marked with
        // the Exception flag so it is shown as a thrown exception.
        return SimplePresentation.Create(presentation.Value, PresentationFlags.Exception, presentation.Flags, presentation.Type);
      }

      public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default) =>
        myExceptionValue.GetChildren(options, token);

      public string SimpleName => myExceptionValue.SimpleName;

      public IMetadataTypeLite DeclaredType => myExceptionValue.DeclaredType;

      public IValueRole GetPrimaryRole(IValueFetchOptions options) =>
        myExceptionValue.GetPrimaryRole(options);

      public string ExceptionTypeName { get; }
    }


    /// <summary>
    /// A childless placeholder that shows a message in place of a value that could not be produced.
    /// It has no declared type, and its key always reports the Other origin.
    /// </summary>
    private class ErrorStubValue : IValue
    {
      private readonly string myName;
      private readonly string myDisplayValue;
      private readonly PresentationFlags myPresentationFlags;
      private readonly StringPresentationKind myMessagePresentationKind;

      public ErrorStubValue(string name, string displayValue, PresentationFlags presentationFlags, StringPresentationKind messagePresentationKind = StringPresentationKind.Error)
      {
        myName = name;
        myDisplayValue = displayValue;
        myPresentationFlags = presentationFlags;
        myMessagePresentationKind = messagePresentationKind;
      }

      public IValueKeyPresentation GetKeyPresentation(IPresentationOptions options, CancellationToken token = default)
      {
        return new ValueKeyPresentation(myName, ValueOriginKind.Other, ValueFlags.None, DeclaredType);
      }

      public IValuePresentation GetValuePresentation(IPresentationOptions options, CancellationToken token = default)
      {
        var builder = PresentationBuilder.New();

        // Only the Error kind is rendered as an error part; any other kind is rendered as a
        // comment part.
        ImmutableArray<ValuePresentationPart> presentation = myMessagePresentationKind == StringPresentationKind.Error ? builder.Error(myDisplayValue) : builder.Comment(myDisplayValue);

        return SimplePresentation.Create(presentation, myPresentationFlags, ValueFlags.NoChildren, DeclaredType);
      }

      public IEnumerable<IValueEntity> GetChildren(IPresentationOptions options, CancellationToken token = default)
      {
        yield break;
      }


      public string SimpleName => myName;

      public IMetadataTypeLite DeclaredType => null;

      /// <summary>
      /// There is no underlying runtime value, so a caller that asks for a role gets
      /// NotSupportedException.
      /// </summary>
      public IValueRole GetPrimaryRole(IValueFetchOptions options)
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// A synthetic exception has no runtime object, so it is shown as an error message flagged as
    /// an exception, carrying only the type name.
    /// </summary>
    private class SyntheticExceptionStubValue(string exceptionTypeName, string name, string displayValue)
      : ErrorStubValue(name, displayValue, PresentationFlags.Exception,
        StringPresentationKind.Error),
        IExceptionStubValue
    {
      public string ExceptionTypeName { get; } = exceptionTypeName;
    }

    /// <summary>
    /// Marks an outermost use of the per-thread holder. Only the cookie that created the holder
    /// clears it, so an inner call on the same thread leaves the outer call's data in place.
    /// </summary>
    private struct HolderCookie : IDisposable
    {
      private readonly ThreadLocal<IUserDataHolder> myHolderThreadLocal;
      private readonly bool myNeedToCleanUp;

      public HolderCookie(ThreadLocal<IUserDataHolder> holder)
      {
        myHolderThreadLocal = holder;
        myNeedToCleanUp = false;

        // A holder that already exists means an outer call on this thread owns it, so this cookie
        // only borrows it.
        if (myHolderThreadLocal.Value == null)
        {
          myHolderThreadLocal.Value = new UserDataHolder();
          myNeedToCleanUp = true;
        }
      }

      public IUserDataHolder Holder => myHolderThreadLocal.Value;

      public void Dispose()
      {
        if (myNeedToCleanUp)
          myHolderThreadLocal.Value = null;
      }
    }
  }
}
