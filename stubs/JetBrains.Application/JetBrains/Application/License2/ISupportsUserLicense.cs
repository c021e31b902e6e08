// Stands in for the host platform's support of user licence keys for a licensed entity.
namespace JetBrains.Application.License2;

public interface ISupportsUserLicense
{
}
