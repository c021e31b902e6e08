/*
 * Registers one feature-usage event group with a single event that carries the DPA issue type.
 * LogUsage records one such event per call.
 */
using DPA.Core.Model;
using JetBrains.Application.Parts;
using JetBrains.UsageStatistics.FUS.EventLog;
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.UsageStatistics.FUS.Collectors;

namespace JetBrains.DPA.Ide.AI
{
  [CounterUsagesCollector((Instantiation)16)]
  public class DpaAiUsagesCollector : CounterUsagesCollector
  {
    private readonly EventLogGroup myGroup;
    private readonly EventId1<IssueType> myExplainWithAiBtnClicked;

    public DpaAiUsagesCollector(FeatureUsageLogger featureUsageLogger)
    {
      // The group id, description and version 1 identify the event group for the feature-usage
      // logger.
      myGroup = new EventLogGroup(
        "dotnet.dpa.ai",
        "AI feature in the DPA plugin", 
        1,
        featureUsageLogger);

      // The event's single field records the issue type as an enum value under the key
      // issue_type_id.
      var issueTypeIdField = EventFields.Enum<IssueType>("issue_type_id", "IssueType Id");

      myExplainWithAiBtnClicked = myGroup.RegisterEvent("DpaAiButtonClicked", "User used an AI feature for a DPA issue", issueTypeIdField);
    }

    public override EventLogGroup GetGroup()
    {
      return myGroup;
    }

    /// <summary>
    /// AiAssistantComponent calls this at the start of every ask, before attachments are checked,
    /// so asks that end with a "code not found" message are counted too.
    /// </summary>
    public void LogUsage(IssueType issueType)
    {
      myExplainWithAiBtnClicked.Log(issueType);
    }
  }
}
