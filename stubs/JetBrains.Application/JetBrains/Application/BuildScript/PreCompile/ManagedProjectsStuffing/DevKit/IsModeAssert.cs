// Stands in for the host build script's artifact telling whether assertion-enabled binaries are built.

namespace JetBrains.Application.BuildScript.PreCompile.ManagedProjectsStuffing.DevKit;

public class IsModeAssert
{
}
