/*
 * Kinds of issues that can be reported, covering allocation, SQL and ASP.NET duration checks.
 */
namespace DPA.Core.Model
{
    // Numbers also used in native code
    // DuplicateIssues.cpp
    public enum IssueType
    {
        /// <summary>
        /// Numbering starts at 1, so default(IssueType) is not one of the named kinds.
        /// </summary>
        AllocationClosure = 0x01,
        AllocationLoh = 0x02,
        AllocationTopSoh = 0x03,
        SqlCommandCount = 0x04,
        SqlRecordCount = 0x05,
        SqlConnectionCount = 0x06,
        SqlCommandDuration = 0x07,
        AspControllerActionDuration = 0x8,
        AspHandlerDuration = 0x9,
        AspViewComponentDuration = 0xA
    }
}
