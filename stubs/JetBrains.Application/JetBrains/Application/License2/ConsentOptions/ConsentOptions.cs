// Stands in for the host platform's consent options: none given.
namespace JetBrains.Application.License2.ConsentOptions;

[ShellComponent]
public class ConsentOptions : IConsentOptions
{
}
