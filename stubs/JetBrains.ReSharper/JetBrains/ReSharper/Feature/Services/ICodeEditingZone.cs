// Stands in for the IDE's zone of the code editing features.
namespace JetBrains.ReSharper.Feature.Services;

public interface ICodeEditingZone
{
}
