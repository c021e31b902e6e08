/*
 * Exposes localized UI strings as static properties, each fetching its text by key from a resource
 * manager that follows the current culture component. The static constructor subscribes to culture
 * changes and swaps in a lazily created manager on each change. Until a component is present, or
 * after it is removed, lookups go to ErrorJetResourceManager instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using JetBrains.Application.I18n;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Resources
{
  [DebuggerNonUserCode]
  public static class Strings
  {
    [NotNull] private static readonly ILogger ourLog;
    static Strings()
    {
      ourLog = Logger.GetLogger("Mono.Debugging.Resources.Strings");
      ourResourceManager = null;

      // The subscription uses Lifetime.Eternal, so it is never removed and every later culture
      // change keeps replacing the manager for as long as the process runs.
      CultureContextComponent.Instance.Change.Advise(Lifetime.Eternal, args =>
      {
        // A change that carries no new component clears the manager, so later lookups go to the
        // error fallback rather than to a stale culture.
        var component = args.HasNew ? args.New : null;
        // Lazy defers building the manager until the first string is read, and each change
        // discards any manager built for the previous component.
        ourResourceManager = component == null ? null :
          new Lazy<JetResourceManager>(() => component.CreateResourceManager("Mono.Debugging.Resources.Strings", typeof(Strings).Assembly));
      });
    }

    /// <summary>
    /// Null means no culture component. The string properties never read this field directly; they
    /// go through ResourceManager.
    /// </summary>
    private static Lazy<JetResourceManager> ourResourceManager;

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static JetResourceManager ResourceManager
    {
      // Resolved on every access, so a property read after a culture switch already uses the new
      // manager. For example, with no component yet, GetString calls reach
      // ErrorJetResourceManager.Instance.
      get { return (ourResourceManager == null) ? ErrorJetResourceManager.Instance : ourResourceManager.Value; }
    }

    /// <summary>
    /// Formats a choice pattern, passing the ChoiceFormatter of the manager to string.Format as the
    /// format provider.
    /// </summary>
    public static string Choice(string format, params object[] args)
    {
      var formatter = ResourceManager.ChoiceFormatter;
      // With no formatter the literal "???" is returned without formatting, so callers get visible
      // placeholder text instead of an exception.
      if (formatter == null)
        return "???";
      return string.Format(formatter, format, args);
    }

    /// <summary>
    /// Each property below is evaluated on every read, so it reflects the manager current at that
    /// moment. Its key is a separate string literal that happens to match the property name, so
    /// renaming a property leaves its lookup key unchanged.
    /// </summary>
    public static string SyntheticVariableManager_ResultKey_
    {
      get { return ResourceManager.GetString("SyntheticVariableManager_ResultKey_"); }
    }

    public static string SyntheticVariableGroup_SyntheticVariablesGroup
    {
      get { return ResourceManager.GetString("SyntheticVariableGroup_SyntheticVariablesGroup"); }
    }

    public static string SnapshotVariable_NotAvailableMessage
    {
      get { return ResourceManager.GetString("SnapshotVariable_NotAvailableMessage"); }
    }

    public static string SetNextStatement_ThreadsAreInSnapshotState
    {
      get { return ResourceManager.GetString("SetNextStatement_ThreadsAreInSnapshotState"); }
    }

    public static string SkipCodeFailure_Message
    {
      get { return ResourceManager.GetString("SkipCodeFailure_Message"); }
    }

    public static string CorDebugUtil_BadSequencePoint
    {
      get { return ResourceManager.GetString("CorDebugUtil_BadSequencePoint"); }
    }

    public static string CorDebugUtil_SetIpInsufficientInfo
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpInsufficientInfo"); }
    }

    public static string CorDebugUtil_SetIpIntoFinallyBlock
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpIntoFinallyBlock"); }
    }

    public static string CorDebugUtil_SetIpOutOfFinallyBlock
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpOutOfFinallyBlock"); }
    }

    public static string CorDebugUtil_SetIpIntoCatchBlock
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpIntoCatchBlock"); }
    }

    public static string CorDebugUtil_SetIpOutOfCatchBlock
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpOutOfCatchBlock"); }
    }

    public static string CorDebugUtil_SetIpNonLeafFrame
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpNonLeafFrame"); }
    }

    public static string CorDebugUtil_SetIpImpossible
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpImpossible"); }
    }

    public static string CorDebugUtil_SetIpIntoOrOutOfFilter
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpIntoOrOutOfFilter"); }
    }

    public static string CorDebugUtil_SetIpNotAllowedOnException
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpNotAllowedOnException"); }
    }

    public static string CorDebugUtil_SetIpUnexpectedError
    {
      get { return ResourceManager.GetString("CorDebugUtil_SetIpUnexpectedError"); }
    }

    public static string CorDebugUtil_IsNotGCSafePoint
    {
      get { return ResourceManager.GetString("CorDebugUtil_IsNotGCSafePoint"); }
    }

    public static string CorDebugUtil_ThreadInProlog
    {
      get { return ResourceManager.GetString("CorDebugUtil_ThreadInProlog"); }
    }

    public static string CorDebugUtil_ThreadInNativeCode
    {
      get { return ResourceManager.GetString("CorDebugUtil_ThreadInNativeCode"); }
    }

    public static string CorDebugUtil_ThreadInOptimizedCode
    {
      get { return ResourceManager.GetString("CorDebugUtil_ThreadInOptimizedCode"); }
    }

    public static string CorDebugUtil_BadStartingPointToPerformEvaluation
    {
      get { return ResourceManager.GetString("CorDebugUtil_BadStartingPointToPerformEvaluation"); }
    }

    public static string CorDebugUtil_ThreadInStackOverflowState
    {
      get { return ResourceManager.GetString("CorDebugUtil_ThreadInStackOverflowState"); }
    }

    public static string CorDebugUtil_EvaluatorExceptionMessage
    {
      get { return ResourceManager.GetString("CorDebugUtil_EvaluatorExceptionMessage"); }
    }

    public static string CellOutOfRangeException_CellOIsOutOfRangeException
    {
      get { return ResourceManager.GetString("CellOutOfRangeException_CellOIsOutOfRangeException"); }
    }

    public static string ExceptionOnObtainingCellsDataException_ExceptionOnObtainingCellsDataException
    {
      get { return ResourceManager.GetString("ExceptionOnObtainingCellsDataException_ExceptionOnObtainingCellsDataException"); }
    }

    public static string DebuggerStartup_TargetIsNotAlive
    {
      get { return ResourceManager.GetString("DebuggerStartup_TargetIsNotAlive"); }
    }

    public static string DebuggerStartup_Timeout
    {
      get { return ResourceManager.GetString("DebuggerStartup_Timeout"); }
    }

    public static string DebuggerStartup_Unknown
    {
      get { return ResourceManager.GetString("DebuggerStartup_Unknown"); }
    }
  }
}
