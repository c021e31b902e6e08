/*
 * Persistent tag carrying one text value fixed at construction.
 */
namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class SimpleTextTag : IPersistentTag
  {
    public SimpleTextTag(string value)
    {
      Value = value;
    }

    public string Value { get; }
  }
}
