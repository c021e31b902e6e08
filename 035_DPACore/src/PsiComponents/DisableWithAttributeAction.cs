using DPA.Core.Model;
using JetBrains.ReSharper.Feature.Services.Bulbs;

namespace DPA.Core.PsiComponents
{
  /// <summary>
  /// The bulb action that suppresses the issues of a highlighting with a suppress-message attribute of the DPA
  /// category: its check id is the suppress tree node's key, with the message that narrows it to one kind of issue
  /// of the type when given.
  /// </summary>
  public class DisableWithAttributeAction : IBulbAction
  {
    public DisableWithAttributeAction(string text, string checkId, string description, FrameInfosHighlighting highlighting,
      IssueType? issueType = null, string messageId = null)
    {
      Text = text;
      CheckId = checkId;
      Description = description;
      Highlighting = highlighting;
      IssueType = issueType;
      MessageId = messageId;
    }

    public string Text { get; }
    public string CheckId { get; }
    public string Description { get; }
    public FrameInfosHighlighting Highlighting { get; }
    public IssueType? IssueType { get; }
    public string MessageId { get; }
  }
}
