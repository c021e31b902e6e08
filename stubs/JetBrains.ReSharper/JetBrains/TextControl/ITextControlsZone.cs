// Stands in for the IDE's zone of the text editors.
namespace JetBrains.TextControl;

public interface ITextControlsZone
{
}
