namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// Extra data a frame properties provider attaches to a frame.
  /// </summary>
  public interface IStackFrameExtension
  {
  }
}
