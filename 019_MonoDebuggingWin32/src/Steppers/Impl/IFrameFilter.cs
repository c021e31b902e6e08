using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Steppers.Impl
{
  /// <summary>
  /// A rule about frames a step must not end in: the stepper steps again (or resumes) when one of the session's filters skips
  /// the frame it stopped in.
  /// </summary>
  public interface IFrameFilter
  {
    bool SkipFrame(ICorFrame frame);
  }
}
