/*
 * Wraps a debuggee string, giving its value, length and substrings.
 */
namespace Mono.Debugging.Evaluation
{
  public interface IStringAdaptor
  {
    string Value { get; }
    int Length { get; }

    string Substring(int index, int length);
  }
}
