// Stands in for the host platform's support of licence server for a licensed entity.
namespace JetBrains.Application.License2;

public interface ISupportsLicenseServer
{
}
