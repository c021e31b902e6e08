// Stands in for the host platform's access to the account licence server (a licence service: nothing here reaches one).
namespace JetBrains.Application.License2.LicenseServerSupport.JBAccount;

public interface IJetBrainsLicenseServerAccessor
{
}
