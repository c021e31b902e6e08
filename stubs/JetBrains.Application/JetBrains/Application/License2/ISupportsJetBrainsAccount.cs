// Stands in for the host platform's support of licensing through an account for a licensed entity.
namespace JetBrains.Application.License2;

public interface ISupportsJetBrainsAccount
{
}
