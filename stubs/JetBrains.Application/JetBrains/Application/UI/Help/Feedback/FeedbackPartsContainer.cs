// Stands in for the host platform's container of the feedback center's parts.
namespace JetBrains.Application.UI.Help.Feedback;

public class FeedbackPartsContainer
{
}
