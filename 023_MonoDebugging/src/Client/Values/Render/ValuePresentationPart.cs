namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// A piece of a value's text and how it is shown.
  /// </summary>
  public readonly struct ValuePresentationPart
  {
    public ValuePresentationPart(string value, StringPresentationKind kind)
    {
      Value = value;
      Kind = kind;
    }

    public string Value { get; }
    public StringPresentationKind Kind { get; }

    public static ValuePresentationPart Default(string value) => new ValuePresentationPart(value, StringPresentationKind.Default);

    public static ValuePresentationPart Error(string value) => new ValuePresentationPart(value, StringPresentationKind.Error);

    /// <summary>The part in braces, as object presentations show, when asked to.</summary>
    public ValuePresentationPart WrapWithBraces(bool wrap) => wrap ? new ValuePresentationPart("{" + Value + "}", Kind) : this;

    public override string ToString() => Value;
  }
}
