// Stands in for the host platform's feedback center window host.
namespace JetBrains.UI.Feedback;

public interface IFeedbackCenterHost
{
}
