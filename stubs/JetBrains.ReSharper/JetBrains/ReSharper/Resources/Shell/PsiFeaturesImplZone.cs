// Stands in for the IDE's zone of the code-model features.
namespace JetBrains.ReSharper.Resources.Shell;

public interface PsiFeaturesImplZone
{
}
