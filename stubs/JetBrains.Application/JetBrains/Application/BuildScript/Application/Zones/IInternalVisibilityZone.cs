// Stands in for the host platform's zone of features shown only in internal mode.

namespace JetBrains.Application.BuildScript.Application.Zones;

public interface IInternalVisibilityZone
{
}
