// Stands in for the IDE's zone of the Razor language.
namespace JetBrains.ReSharper.Psi.Razor;

public interface ILanguageRazorZone
{
}
