// Stands in for the DevTools protocol client's string-valued protocol types (target, frame and object ids, enums).
namespace ChromeProtocol.Core
{
  public abstract class WrappedString
  {
    protected WrappedString(string value) => Value = value;

    public string Value { get; }

    public override string ToString() => Value;
  }
}
