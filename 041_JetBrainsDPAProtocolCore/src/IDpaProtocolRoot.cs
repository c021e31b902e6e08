/*
 * Declares the Rd model root shared across the protocol, plus loader and persistence contracts for
 * issues, strings and metadata. The root carries solution data and statistics as properties, log
 * files as lists, and signals for backend exceptions, opening dotTrace, running the ETW service
 * and showing its help. A flag reports whether the ETW host is running.
 */
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Util;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Rd.Reflection;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Core
{
  /// <summary>
  /// The RdRpc attribute marks this interface for Rd reflection as a protocol model.
  /// </summary>
  [RdRpc]
  public interface IDpaProtocolRoot
  {
    Rd.Impl.RdProperty<DpaProtocolSolution> DpaSolution { get; }
    Rd.Impl.RdProperty<DpaProtocolStatistics> Statistics { get; }
    Rd.Impl.RdProperty<MonitoringProtocolStatistics> MonitoringStatistics { get; }

    Rd.Impl.RdList<FileSystemPath> LogFiles { get; }
    Rd.Impl.RdList<FilesByMask> LogFilesByMask { get; }
    Rd.Impl.RdProperty<string[]> EnabledLogCategories { get; }

    Rd.Impl.RdSignal<ExceptionText> BackendException { get; }

    Rd.Impl.RdProperty<bool> CanOpenDotTrace { get; }
    Rd.Impl.RdSignal<DotTraceParameters> OpenDotTrace { get; }

    Rd.Impl.RdSignal<Unit> RunEtwService { get; }
    Rd.Impl.RdSignal<Unit> ShowEtwHelp { get; }

    Rd.Impl.RdProperty<bool> EtwHostIsRunning { get; }
  }

  public interface IIssueLoader
  {
    /// <summary>
    /// The events are keyed by IssueId, so an implementation can follow issues as they are added or
    /// removed.
    /// </summary>
    void Bind(IDictionaryEvents<IssueId, Issue> loadedIssues);
  }

  public interface IIssueInfo
  {
    IssueId GetIssueId();
  }

  public interface IIssueProtocolPersistence
  {
    void AddIssue(Issue issue);
    void RemoveIssue(IssueId issueId);
  }

  public interface IStringLoader
  {
    string LoadString(StringId id);
  }

  /// <summary>
  /// Besides strings, this loader resolves methods, modules, documents, stack traces and frames,
  /// sequence points and sessions from their ids.
  /// </summary>
  public interface IMetadataLoader
  {
    string LoadString(StringId id);
    MethodNameParts LoadMethodNameParts(MethodNamePartsId methodNamePartsId);
    Method LoadMethod(MethodId methodId);
    Module LoadModule(ModuleId moduleId);
    Document LoadDocument(DocumentId documentId);
    StackTrace LoadStackTrace(StackTraceId stackTraceId);
    StackFrame LoadStackFrame(StackFrameId stackFrameId);
    SequencePoint LoadSequencePoint(SequencePointId sequencePointId);
    SessionInfo LoadSessionInfo(SessionId sessionId);
  }
}
