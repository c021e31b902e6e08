// Stands in for the IDE's zone of the HTML language.
namespace JetBrains.ReSharper.Psi.Html;

public interface ILanguageHtmlZone
{
}
