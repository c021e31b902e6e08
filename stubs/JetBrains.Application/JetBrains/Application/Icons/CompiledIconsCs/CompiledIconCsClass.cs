// Stands in for the host platform's base of a compiled icon's class.
namespace JetBrains.Application.Icons.CompiledIconsCs;

public abstract class CompiledIconCsClass
{
}
