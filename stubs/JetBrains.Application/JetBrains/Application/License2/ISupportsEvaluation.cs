// Stands in for the host platform's support of evaluation period for a licensed entity.
namespace JetBrains.Application.License2;

public interface ISupportsEvaluation
{
}
