/*
 * Pairs one BreakEvent with the bindings made from it and guards the binding list with a
 * reader-writer lock. Readers get a copied snapshot. Adding a binding rejects an equal one already
 * stored and aligns the new binding's Enabled flag with the BreakEvent. Removing a binding
 * disables it first. The class also evaluates the hit-count rule, raises StatusChanged only on a
 * real change, and sends trace values to the session's handlers, falling back to the session's
 * debug output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using Mono.Debugging.Client.Breakpoints;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Container for breakpoint and it's bindings. MUST BE threads safe
  /// </summary>
  public sealed class BreakEventInfo<TModule>
  {
    readonly IDebuggerSessionInternal mySession;
    readonly List<IBindingBreakEvent<TModule>> myBindingBreakEvents;
    /// <summary>
    /// Recursion support lets a thread that already holds this lock take it again instead of
    /// getting a LockRecursionException.
    /// </summary>
    readonly ReaderWriterLockSlim myBindingBreakEventsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

    public IReadOnlyCollection<IBindingBreakEvent<TModule>> BindingBreakEvents
    {
      get
      {
        using (myBindingBreakEventsLock.UsingReadLock())
          return myBindingBreakEvents.ToList();
      }
    }
    
    [NotNull] public BreakEvent BreakEvent { get; }
    public BreakEventStatus Status { get; private set; }
    public string StatusMessage { get; private set; }

    public BreakEventInfo([NotNull] IDebuggerSessionInternal session, [NotNull] BreakEvent breakEvent)
    {
      mySession = session;
      BreakEvent = breakEvent;
      myBindingBreakEvents = new List<IBindingBreakEvent<TModule>>();
    }

    public bool AddBindingBreakEvent([NotNull] IBindingBreakEvent<TModule> bindingBreakEvent)
    {
      using (myBindingBreakEventsLock.UsingWriteLock())
      {
        try {
          
          // Duplicates are found with the binding's Equals, not by reference.
          var bindingForAdd = myBindingBreakEvents.FirstOrDefault((x) => x.Equals(bindingBreakEvent));
          if (bindingForAdd != null) {
            // The incoming duplicate is disabled and not stored; the equal binding already in the
            // list is kept.
            bindingBreakEvent.Enabled = false;
            return false;
          }
          if (bindingBreakEvent.Enabled != BreakEvent.Enabled)
            bindingBreakEvent.Enabled = BreakEvent.Enabled;
        } catch (Exception e) {
          // A failure while comparing or setting Enabled is passed to the session, and the binding
          // is not added.
          mySession.HandleException(e);
          return false;
        }
        
        myBindingBreakEvents.Add(bindingBreakEvent);
        return true;
      }
    }

    public bool RemoveAllBindingBreakEventsAt(Predicate<IBindingBreakEvent<TModule>> match)
    {
      using (myBindingBreakEventsLock.UsingWriteLock())
      {
        // A binding is removed only if it matches and disabling it does not throw; one whose
        // setter throws stays in the list. Returns true if at least one was removed.
        return myBindingBreakEvents.RemoveAll(x =>
        {
          if (!match(x))
            return false;

          try
          {
            x.Enabled = false;
            return true;
          }
          catch (Exception e)
          {
            mySession.HandleException(e);
            return false;
          }
        }) > 0;
      }
    }

    public bool RemoveAllBindingBreakEvents() => RemoveAllBindingBreakEventsAt(_ => true);

    public void SetForAllBindingBreakEvents(bool enabled)
    {
      // A read lock is enough because the list itself is not changed. A throwing binding is
      // reported and the loop goes on to the next one.
      using (myBindingBreakEventsLock.UsingReadLock())
        foreach (var binding in myBindingBreakEvents)
          try
          {
            binding.Enabled = enabled;
          }
          catch (Exception e)
          {
            mySession.HandleException(e);
          }
    }

    public bool HitCountReached
    {
      get
      {
        // Compares CurrentHitCount with HitCount by mode; e.g. MultipleOf with HitCount 3 is true
        // at hits 3 and 6, false at 4. None or any unlisted mode gives true.
        switch (BreakEvent.HitCountMode)
        {
          case HitCountMode.LessThan:
            return BreakEvent.CurrentHitCount < BreakEvent.HitCount;
          case HitCountMode.LessThanOrEqualTo:
            return BreakEvent.CurrentHitCount <= BreakEvent.HitCount;
          case HitCountMode.EqualTo:
            return BreakEvent.CurrentHitCount == BreakEvent.HitCount;
          case HitCountMode.GreaterThan:
            return BreakEvent.CurrentHitCount > BreakEvent.HitCount;
          case HitCountMode.GreaterThanOrEqualTo:
            return BreakEvent.CurrentHitCount >= BreakEvent.HitCount;
          case HitCountMode.MultipleOf:
            return BreakEvent.CurrentHitCount % BreakEvent.HitCount == 0;
          default:
            return true;
        }
      }
    }

    public void IncrementHitCount()
    {
      // With mode None the counter stays put, which matches HitCountReached returning true for
      // None.
      if (BreakEvent.HitCountMode != HitCountMode.None)
        BreakEvent.CurrentHitCount++;
    }

    public void SetStatus(BreakEventStatus s, [CanBeNull] string statusMessage)
    {
      // No event fires when both the status and the message equal the stored ones.
      if (s == Status && StatusMessage == statusMessage)
        return;

      Status = s;
      StatusMessage = statusMessage;
      StatusChanged?.Invoke(BreakEvent, Status, StatusMessage);
    }

    public void UpdateLastTraceValue(IStackFrame activeFrame, string value)
    {

      // The value is stored even when null, but a null value stops here and no handler sees it.
      BreakEvent.LastTraceValue = value;
      if (value == null)
        return;

      bool handled = false;
      foreach (var h in mySession.BreakpointTraceHandler)
      {
        try
        {
          // Every handler runs, and the value counts as handled if any returns true; a handler
          // that throws is logged and does not stop the others.
          handled |= h.DoHandle(BreakEvent, activeFrame, mySession, value);
        }
        catch (Exception e)
        {
          mySession.Logger.LogException(e);
        }
      }

      if (!handled)
        mySession.OnTargetDebug(0, "", value + Environment.NewLine);
    }

    public event Action<BreakEvent, BreakEventStatus, string> StatusChanged;

    public override string ToString()
    {
      return BreakEvent.ToString();
    }
  }
}
