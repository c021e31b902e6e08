// Stands in for the IDE's zone of text controls.
namespace JetBrains.TextControl;

public interface ITextControlsZone
{
}
