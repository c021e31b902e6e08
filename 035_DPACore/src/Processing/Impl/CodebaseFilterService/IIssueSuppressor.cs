/*
 * Decides whether an issue is suppressed by an attribute filter matched on a check id and a
 * message id.
 */
using DPA.Core.Model;

namespace DPA.Core.Processing.Impl.CodebaseFilterService
{
  public interface IIssueSuppressor
  {
    bool SuppressedByAttributeFilter(Issue issue, string checkId, string messageId);
  }
}
