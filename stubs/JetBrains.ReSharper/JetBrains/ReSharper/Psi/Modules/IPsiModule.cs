// Stands in for the IDE's module (project or assembly) that a source file's code belongs to.

namespace JetBrains.ReSharper.Psi.Modules;

public interface IPsiModule
{
}
