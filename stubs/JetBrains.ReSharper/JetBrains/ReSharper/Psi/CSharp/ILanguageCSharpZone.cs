// Stands in for the IDE's zone of the C# language support.
namespace JetBrains.ReSharper.Psi.CSharp;

public interface ILanguageCSharpZone
{
}
