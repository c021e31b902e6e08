// Stands in for the IDE's inline adornment of a highlighter.

namespace JetBrains.TextControl.DocumentMarkup.Adornments;

public interface IAdornmentDataModel
{
}
