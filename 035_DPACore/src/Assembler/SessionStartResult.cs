using DPA.Core.Model.Id;

namespace DPA.Core.Assembler;

/// <summary>
/// Results of a suspended run session start
/// </summary>
public readonly struct SuspendedRunSessionStartResult(
    StartedSessionInfo? startedSessionInfo,
    SessionStartStatus status)
{
    /// <summary>
    /// A session info given alone always means a successful start.
    /// </summary>
    public SuspendedRunSessionStartResult(StartedSessionInfo startedSessionInfo) : this(startedSessionInfo, SessionStartStatus.Successful)
    {
        
    }

    /// <summary>
    /// A status given alone carries no session info.
    /// </summary>
    public SuspendedRunSessionStartResult(SessionStartStatus status) : this(null, status)
    {
        
    }
    
    /// <summary>
    /// The session start status
    /// </summary>
    public SessionStartStatus Status { get; } = status;

    /// <summary>
    /// Null whenever the result was built from a status alone.
    /// </summary>
    public StartedSessionInfo? StartedSessionInfo { get; } = startedSessionInfo;
}

/// <summary>
/// Results of a session start
/// </summary>
public readonly struct SessionStartResult
{
    private readonly SessionStartStatus myStatus;
    private readonly SessionId? mySessionId;

    /// <summary>
    /// A session id given alone always means a successful start.
    /// </summary>
    public SessionStartResult(SessionId sessionId)
    {
        myStatus = SessionStartStatus.Successful;
        mySessionId = sessionId;
    }
    public SessionStartResult(SessionStartStatus status)
    {
        myStatus = status;
        mySessionId = null;
    }
    /// <summary>
    /// The session start status
    /// </summary>
    public SessionStartStatus Status => myStatus;

    /// <summary>
    /// Null for the status-only constructor and for a default instance.
    /// </summary>
    public SessionId? SessionId => mySessionId;
}
