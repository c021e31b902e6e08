// Stands in for the IDE's C# language type.

namespace JetBrains.ReSharper.Psi.CSharp;

public class CSharpLanguage
{
}
