/*
 * Besides the stop type, carries the exception's name, whether user code threw or handles it, and
 * whether this is the first-chance notice.
 */
namespace Mono.Debugging.Client.Events
{
  /// <summary>
  /// A stop on an exception that a catchpoint asked for.
  /// </summary>
  public class ExceptionTargetEventArgs : TargetEventArgs
  {
    /// <summary>
    /// The stop type is passed in rather than fixed, so one class can report both thrown and
    /// unhandled exception stops.
    /// </summary>
    public ExceptionTargetEventArgs(TargetEventType type, bool isHandledByUserCode, bool isThrownInUserCode, string exceptionName, bool isFirstChance)
      : base(type)
    {
      IsHandledByUserCode = isHandledByUserCode;
      IsThrownInUserCode = isThrownInUserCode;
      ExceptionName = exceptionName;
      IsFirstChance = isFirstChance;
    }

    public bool IsHandledByUserCode { get; }

    public bool IsThrownInUserCode { get; }

    public string ExceptionName { get; }

    public bool IsFirstChance { get; }
  }
}
