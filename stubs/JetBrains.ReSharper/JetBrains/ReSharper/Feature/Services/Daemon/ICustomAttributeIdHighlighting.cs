// Stands in for the IDE's highlighting that names the highlighter style it is drawn with.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public interface ICustomAttributeIdHighlighting
{
  string AttributeId { get; }
}
