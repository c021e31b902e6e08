/*
 * Contract for handing a selected issue, with its range storage, to an assistant.
 */
using DPA.Core.Actions;
using DPA.Core.Presentation.Impl;

namespace JetBrains.DPA.Ide.Core
{
  public interface IDpaAiAssistant
  {
    void Ask(IssueNode selectedIssue, ModifiedRangeStorage rangeStorage);
  }
}
