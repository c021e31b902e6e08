/*
 * Translates the session start status reported by the assembler into the IDE model's session
 * result.
 */
namespace JetBrains.DPA.Ide.Core.Utlis
{
    using global::DPA.Core.Assembler;
    using JetBrains.Rider.Model;

    public static class SessionStartStatusEx
    {
        public static SessionResult ToSessionResult(this SessionStartStatus status)
        {
            switch (status)
            {
                case SessionStartStatus.Successful:
                    return SessionResult.Success;
                case SessionStartStatus.AppIsntAlive:
                    return SessionResult.Unavailable;
                case SessionStartStatus.CommunicationError:
                    return SessionResult.Failed;
                // A busy application is reported as another session already running.
                case SessionStartStatus.AppIsBusy:
                    return SessionResult.OtherSessionIsRunning;
                case SessionStartStatus.InvalidDpaVersion:
                    return SessionResult.IncompatibleDpaVersion;
                // Any status without a case becomes Undefined rather than throwing.
                default:
                    return SessionResult.Undefined;
            }
        }
    }
}
