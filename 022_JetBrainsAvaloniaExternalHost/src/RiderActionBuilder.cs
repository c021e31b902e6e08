/*
 * Builds ActionMessage values that name an action and may carry typed context values. Create makes
 * a message with no context at all. CreateForAction returns a mutable step object: callers chain
 * the With methods to collect int, string and boolean values and at most one context menu value,
 * then call Build to take a snapshot of them.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host
{
  public static class RiderActionBuilder
  {
    private static readonly IntContextVal[] EmptyIntValues = Array.Empty<IntContextVal>();
    private static readonly StringContextVal[] EmptyStringValues = Array.Empty<StringContextVal>();
    private static readonly BooleanContextVal[] EmptyBooleanValues = Array.Empty<BooleanContextVal>();
    /// <summary>
    /// A message with no context menu value carries null in that slot.
    /// </summary>
    private static readonly ContextMenuValue EmptyActionDef = null;

    public static ActionMessage Create(string actionId)
    {
      // A non-null id made only of whitespace also throws ArgumentNullException.
      if (string.IsNullOrWhiteSpace(actionId)) throw new ArgumentNullException(nameof(actionId));

      return new ActionMessage(actionId, EmptyIntValues, EmptyStringValues, EmptyBooleanValues, EmptyActionDef);
    }

    public static RiderActionBuilderStep CreateForAction(string actionId)
    {
      if (string.IsNullOrWhiteSpace(actionId)) throw new ArgumentNullException(nameof(actionId));
      return new RiderActionBuilderStep(actionId);
    }

    /// <summary>
    /// Not meant to be shared between threads, since each With call adds to plain lists without
    /// locking.
    /// </summary>
    public sealed class RiderActionBuilderStep
    {
      private readonly string _actionId;
      private readonly List<IntContextVal> _intValues;
      private readonly List<StringContextVal> _stringValues;
      private readonly List<BooleanContextVal> _boolValues;
      private ContextMenuValue _actionDef;

      internal RiderActionBuilderStep(string actionId)
      {
        _actionId = actionId;
        _intValues = new List<IntContextVal>();
        _stringValues = new List<StringContextVal>();
        _boolValues = new List<BooleanContextVal>();
      }

      /// <summary>
      /// ToArray copies each list, so later With calls on the same step do not change a message
      /// already built, and Build can be called again to get a fresh message.
      /// </summary>
      public ActionMessage Build()
      {
        return new ActionMessage(_actionId, _intValues.ToArray(), _stringValues.ToArray(), _boolValues.ToArray(),
          _actionDef);
      }

      public RiderActionBuilderStep WithIntValue([NotNull] string id, int value)
      {
        if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException(nameof(id));

        // Ids are not checked for duplicates; each call appends another entry, in call order.
        _intValues.Add(new IntContextVal(id, value));

        return this;
      }

      public RiderActionBuilderStep WithStringValue([NotNull] string id, string value)
      {
        if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException(nameof(id));

        _stringValues.Add(new StringContextVal(id, value));

        return this;
      }

      public RiderActionBuilderStep WithBooleanValue([NotNull] string id, bool value)
      {
        if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException(nameof(id));

        _boolValues.Add(new BooleanContextVal(id, value));

        return this;
      }

      public RiderActionBuilderStep WithContextMenuValue([NotNull] string id, [NotNull] BaseActionDef actionDef)
      {
        if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException(nameof(id));
        if (actionDef == null) throw new ArgumentNullException(nameof(actionDef));

        // Only one context menu value is kept, so a later call replaces the id and definition
        // given earlier.
        _actionDef = new ContextMenuValue(id, actionDef);

        return this;
      }
    }
  }
}
