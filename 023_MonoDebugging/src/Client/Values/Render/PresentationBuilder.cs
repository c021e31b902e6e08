/*
 * Collects presentation parts, in order, into an immutable array builder. Every adding method
 * returns the same builder so calls chain, and Build or the implicit conversion freezes the parts
 * gathered so far.
 */
using System.Collections.Immutable;

namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>
  /// Builds a value's text part by part, each part with the way it is shown.
  /// </summary>
  public class PresentationBuilder
  {
    /// <summary>
    /// Build copies these parts out, so the builder can keep growing after a build without changing
    /// arrays already handed out.
    /// </summary>
    private readonly ImmutableArray<ValuePresentationPart>.Builder myParts = ImmutableArray.CreateBuilder<ValuePresentationPart>();

    public static PresentationBuilder New() => new PresentationBuilder();

    public static PresentationBuilder New(ValuePresentationPart part) => New().Add(part);

    public PresentationBuilder Add(ValuePresentationPart part)
    {
      myParts.Add(part);
      return this;
    }

    public PresentationBuilder Default(string text) => Add(ValuePresentationPart.Default(text));

    public PresentationBuilder Error(string text) => Add(ValuePresentationPart.Error(text));

    public PresentationBuilder Comment(string text) => Add(new ValuePresentationPart(text, StringPresentationKind.Comment));

    public ImmutableArray<ValuePresentationPart> Build() => myParts.ToImmutable();

    /// <summary>
    /// Lets a builder be passed where parts are expected, as in SimplePresentation's constructor
    /// chaining and CreateSimple.
    /// </summary>
    public static implicit operator ImmutableArray<ValuePresentationPart>(PresentationBuilder builder) => builder.Build();
  }
}
