// Stands in for the host platform's consent options the user gave (data sharing and the like).
namespace JetBrains.Application.License2.ConsentOptions;

public interface IConsentOptions
{
}
