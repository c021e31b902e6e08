// The part's texts, read from Strings.resx.
using System.Globalization;
using System.Resources;

namespace DPA.Core.Resources
{
  public static class Strings
  {
    private static readonly ResourceManager ourResourceManager =
      new ResourceManager("DPA.Core.Resources.Strings", typeof(Strings).Assembly);

    private static string Get(string name) => ourResourceManager.GetString(name, CultureInfo.CurrentUICulture);

    /// <summary>
    /// Picks the singular or plural form of "singular|plural" for the count.
    /// </summary>
    public static string Choice(string forms, long count)
    {
      var parts = forms.Split('|');
      return count == 1 || parts.Length == 1 ? parts[0] : parts[1];
    }

    public static string Issue_Plural => Get(nameof(Issue_Plural));
    public static string Record_Plural => Get(nameof(Record_Plural));
    public static string Connection_Plural => Get(nameof(Connection_Plural));
    public static string Command_Plural => Get(nameof(Command_Plural));
    public static string Time_Plural => Get(nameof(Time_Plural));
    public static string MillisecondsShort => Get(nameof(MillisecondsShort));
    public static string SecondsShort => Get(nameof(SecondsShort));
    public static string MinutesShort => Get(nameof(MinutesShort));
    public static string BytesShort => Get(nameof(BytesShort));
    public static string KiloBytesShort => Get(nameof(KiloBytesShort));
    public static string MegaBytesShort => Get(nameof(MegaBytesShort));
    public static string GigaBytesShort => Get(nameof(GigaBytesShort));
    public static string TeraBytesShort => Get(nameof(TeraBytesShort));
    public static string Suppress_AttributeMessageId_Count => Get(nameof(Suppress_AttributeMessageId_Count));
    public static string Suppress_AttributeMessageId_Command => Get(nameof(Suppress_AttributeMessageId_Command));
    public static string ViewSqlIssuesActionText => Get(nameof(ViewSqlIssuesActionText));
    public static string ViewMemoryAllocationIssuesActionText => Get(nameof(ViewMemoryAllocationIssuesActionText));
    public static string ViewAspIssuesActionText => Get(nameof(ViewAspIssuesActionText));
    public static string Tooltip_SqlRecordCountIssue_Template => Get(nameof(Tooltip_SqlRecordCountIssue_Template));
    public static string Tooltip_SqlConnectionCountIssue_Template => Get(nameof(Tooltip_SqlConnectionCountIssue_Template));
    public static string Tooltip_SohAllocationIssue_Template => Get(nameof(Tooltip_SohAllocationIssue_Template));
    public static string Tooltip_LohAllocationIssue_Template => Get(nameof(Tooltip_LohAllocationIssue_Template));
    public static string Tooltip_SqlCommandCountIssue_Template => Get(nameof(Tooltip_SqlCommandCountIssue_Template));
    public static string Tooltip_SqlCommandDurationIssue_Template => Get(nameof(Tooltip_SqlCommandDurationIssue_Template));
    public static string Tooltip_AspViewComponentDurationIssue_Template => Get(nameof(Tooltip_AspViewComponentDurationIssue_Template));
    public static string Tooltip_ClosureAllocationIssue_Template => Get(nameof(Tooltip_ClosureAllocationIssue_Template));
    public static string Tooltip_AspHandlerDurationIssue_Template => Get(nameof(Tooltip_AspHandlerDurationIssue_Template));
    public static string Tooltip_AspControllerActionDurationIssue_Template => Get(nameof(Tooltip_AspControllerActionDurationIssue_Template));
    public static string Suppress_SqlRecordCountActionText_Template => Get(nameof(Suppress_SqlRecordCountActionText_Template));
    public static string Suppress_RootMenuActionText => Get(nameof(Suppress_RootMenuActionText));
    public static string Suppress_IssueTypeActionText_Template => Get(nameof(Suppress_IssueTypeActionText_Template));
    public static string Suppress_Group_All => Get(nameof(Suppress_Group_All));
    public static string Suppress_Group_Memory => Get(nameof(Suppress_Group_Memory));
    public static string Suppress_Group_Database => Get(nameof(Suppress_Group_Database));
    public static string Suppress_Group_Web => Get(nameof(Suppress_Group_Web));
    public static string IssueTypeOptionsName_SqlRecordCount => Get(nameof(IssueTypeOptionsName_SqlRecordCount));
    public static string IssueTypeOptionsName_SqlConnectionCount => Get(nameof(IssueTypeOptionsName_SqlConnectionCount));
    public static string IssueTypeOptionsName_SqlCommandDuration => Get(nameof(IssueTypeOptionsName_SqlCommandDuration));
    public static string IssueTypeOptionsName_SqlCommandCount => Get(nameof(IssueTypeOptionsName_SqlCommandCount));
    public static string IssueTypeOptionsName_SohAllocation => Get(nameof(IssueTypeOptionsName_SohAllocation));
    public static string IssueTypeOptionsName_LohAllocation => Get(nameof(IssueTypeOptionsName_LohAllocation));
    public static string IssueTypeOptionsName_ClosureAllocation => Get(nameof(IssueTypeOptionsName_ClosureAllocation));
    public static string IssueTypeOptionsName_AspViewComponentDuration => Get(nameof(IssueTypeOptionsName_AspViewComponentDuration));
    public static string IssueTypeOptionsName_AspHandlerDuration => Get(nameof(IssueTypeOptionsName_AspHandlerDuration));
    public static string IssueTypeOptionsName_AspControllerActionDuration => Get(nameof(IssueTypeOptionsName_AspControllerActionDuration));
    public static string IssueTypeName_SqlRecordCount => Get(nameof(IssueTypeName_SqlRecordCount));
    public static string IssueTypeName_SqlConnectionCount => Get(nameof(IssueTypeName_SqlConnectionCount));
    public static string IssueTypeName_SqlCommandDuration => Get(nameof(IssueTypeName_SqlCommandDuration));
    public static string IssueTypeName_SqlCommandCount => Get(nameof(IssueTypeName_SqlCommandCount));
    public static string IssueTypeName_SohAllocation => Get(nameof(IssueTypeName_SohAllocation));
    public static string IssueTypeName_LohAllocation => Get(nameof(IssueTypeName_LohAllocation));
    public static string IssueTypeName_ClosureAllocation => Get(nameof(IssueTypeName_ClosureAllocation));
    public static string IssueTypeName_AspViewComponentDuration => Get(nameof(IssueTypeName_AspViewComponentDuration));
    public static string IssueTypeName_AspHandlerDuration => Get(nameof(IssueTypeName_AspHandlerDuration));
    public static string IssueTypeName_AspControllerActionDuration => Get(nameof(IssueTypeName_AspControllerActionDuration));
    public static string EnableHighlightingsActionText => Get(nameof(EnableHighlightingsActionText));
    public static string DisableHighlightingsActionText => Get(nameof(DisableHighlightingsActionText));
    public static string DynamicProgramAnalysisHighlighterIssue_Text => Get(nameof(DynamicProgramAnalysisHighlighterIssue_Text));
    public static string AiAssistant_CodeNotFoundTitle => Get(nameof(AiAssistant_CodeNotFoundTitle));
    public static string AiAssistant_CodeNotFoundMsg => Get(nameof(AiAssistant_CodeNotFoundMsg));
    public static string DynamicProgramAnalysis => Get(nameof(DynamicProgramAnalysis));
    public static string DpaStatus_IsReady_Template => Get(nameof(DpaStatus_IsReady_Template));
    public static string DpaStatus_IsDisabled_Template => Get(nameof(DpaStatus_IsDisabled_Template));
    public static string DpaStatus_FoundIssues_Template => Get(nameof(DpaStatus_FoundIssues_Template));
    public static string DpaStatus_InProgress_Template => Get(nameof(DpaStatus_InProgress_Template));
    public static string DpaStatus_Inactive_Template => Get(nameof(DpaStatus_Inactive_Template));
    public static string DpaStatus_InactiveEtw_Template => Get(nameof(DpaStatus_InactiveEtw_Template));
    public static string IssueTypeDescription_ClosureAllocation => Get(nameof(IssueTypeDescription_ClosureAllocation));
    public static string IssueTypeDescription_LohAllocation => Get(nameof(IssueTypeDescription_LohAllocation));
    public static string IssueTypeDescription_SohAllocation => Get(nameof(IssueTypeDescription_SohAllocation));
    public static string IssueTypeDescription_SqlCommandCount => Get(nameof(IssueTypeDescription_SqlCommandCount));
    public static string IssueTypeDescription_SqlRecordCount => Get(nameof(IssueTypeDescription_SqlRecordCount));
    public static string IssueTypeDescription_SqlConnectionCount => Get(nameof(IssueTypeDescription_SqlConnectionCount));
    public static string IssueTypeDescription_SqlCommandDuration => Get(nameof(IssueTypeDescription_SqlCommandDuration));
    public static string IssueTypeDescription_AspControllerActionDuration => Get(nameof(IssueTypeDescription_AspControllerActionDuration));
    public static string IssueTypeDescription_AspHandlerDuration => Get(nameof(IssueTypeDescription_AspHandlerDuration));
    public static string IssueTypeDescription_AspViewComponentDuration => Get(nameof(IssueTypeDescription_AspViewComponentDuration));
    public static string IssueNode_Details_LastObserved => Get(nameof(IssueNode_Details_LastObserved));
    public static string IssueNode_Details_MaxObserved => Get(nameof(IssueNode_Details_MaxObserved));
    public static string IssueNode_Details_CommandsCount => Get(nameof(IssueNode_Details_CommandsCount));
    public static string IssueNode_Details_RecordsCount => Get(nameof(IssueNode_Details_RecordsCount));
    public static string IssueNode_Details_MaxExecutionTime => Get(nameof(IssueNode_Details_MaxExecutionTime));
    public static string IssueNode_Max => Get(nameof(IssueNode_Max));
    public static string IssueNode_By => Get(nameof(IssueNode_By));
    public static string DotTraceApi_UnavailableTitle => Get(nameof(DotTraceApi_UnavailableTitle));
    public static string DotTraceApi_UnavailableMessage => Get(nameof(DotTraceApi_UnavailableMessage));
  }
}
