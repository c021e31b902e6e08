/*
 * Maps each issue type to its presentation: a localized description, a help topic identifier and a
 * themed icon. The three methods are parallel switches over the same ten issue types. Each throws
 * ArgumentOutOfRangeException for any other value, so a new issue type needs a case in all three.
 */
namespace JetBrains.DPA.Ide.Core.Utlis
{
    using System;
    using global::DPA.Core.resources.DpaCore.ThemedIcons;
    using JetBrains.Application.Help;
    using JetBrains.UI.Icons;
    using global::DPA.Core.Model;
    using global::DPA.Core.Resources;

    public static class IssueTypeEx
    {
        /// <summary>
        /// Returns the localized description text for the issue type from the resource strings.
        /// </summary>
        public static string PresentDescription(this IssueType type)
        {
            switch (type)
            {
                case IssueType.AllocationClosure:
                    return Strings.IssueTypeDescription_ClosureAllocation;
                case IssueType.AllocationLoh:
                    return Strings.IssueTypeDescription_LohAllocation;
                // AllocationTopSoh uses the resources named for plain SOH allocation in all three
                // methods.
                case IssueType.AllocationTopSoh:
                    return Strings.IssueTypeDescription_SohAllocation;
                case IssueType.SqlCommandCount:
                    return Strings.IssueTypeDescription_SqlCommandCount;
                case IssueType.SqlRecordCount:
                    return Strings.IssueTypeDescription_SqlRecordCount;
                case IssueType.SqlConnectionCount:
                    return Strings.IssueTypeDescription_SqlConnectionCount;
                case IssueType.SqlCommandDuration:
                    return Strings.IssueTypeDescription_SqlCommandDuration;
                case IssueType.AspControllerActionDuration:
                    return Strings.IssueTypeDescription_AspControllerActionDuration;
                case IssueType.AspHandlerDuration:
                    return Strings.IssueTypeDescription_AspHandlerDuration;
                case IssueType.AspViewComponentDuration:
                    return Strings.IssueTypeDescription_AspViewComponentDuration;
                // Throwing makes a missing case fail loudly; the exception carries the parameter
                // name and the offending value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Returns the help identifier used to open documentation for the issue type.
        /// </summary>
        public static HelpId HelpKeyword(this IssueType type)
        {
            switch (type)
            {
                case IssueType.AllocationClosure:
                    return HelpId.RiderProfiler_Session_ClosureAllocation;
                case IssueType.AllocationLoh:
                    return HelpId.RiderProfiler_Session_LohAllocation;
                case IssueType.AllocationTopSoh:
                    return HelpId.RiderProfiler_Session_SohAllocation;
                case IssueType.SqlCommandCount:
                    return HelpId.RiderProfiler_Session_SqlCommandCount;
                case IssueType.SqlRecordCount:
                    return HelpId.RiderProfiler_Session_SqlRecordCount;
                case IssueType.SqlConnectionCount:
                    // The help id for connection count is named in the plural
                    // (SqlConnectionsCount), unlike the description and icon names for the same
                    // case.
                    return HelpId.RiderProfiler_Session_SqlConnectionsCount;
                case IssueType.SqlCommandDuration:
                    return HelpId.RiderProfiler_Session_SqlCommandDuration;
                case IssueType.AspControllerActionDuration:
                    return HelpId.RiderProfiler_Session_AspControllerActionDuration;
                case IssueType.AspHandlerDuration:
                    return HelpId.RiderProfiler_Session_AspHandlerDuration;
                case IssueType.AspViewComponentDuration:
                    return HelpId.RiderProfiler_Session_AspViewComponentDuration;
                // Same contract as the description switch: any value without a case throws with
                // its name and value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Returns the themed icon's id; the three allocation types use the short icon names
        /// Closure, Loh and Soh.
        /// </summary>
        public static IconId IconId(this IssueType type)
        {
            switch (type)
            {
                case IssueType.AllocationClosure:
                    return DpaCoreThemedIcons.Closure.Id;
                case IssueType.AllocationLoh:
                    return DpaCoreThemedIcons.Loh.Id;
                case IssueType.AllocationTopSoh:
                    return DpaCoreThemedIcons.Soh.Id;
                case IssueType.SqlCommandCount:
                    return DpaCoreThemedIcons.SqlCommandCount.Id;
                case IssueType.SqlRecordCount:
                    return DpaCoreThemedIcons.SqlRecordCount.Id;
                case IssueType.SqlConnectionCount:
                    return DpaCoreThemedIcons.SqlConnectionCount.Id;
                case IssueType.SqlCommandDuration:
                    return DpaCoreThemedIcons.SqlCommandDuration.Id;
                case IssueType.AspControllerActionDuration:
                    return DpaCoreThemedIcons.AspControllerActionDuration.Id;
                case IssueType.AspHandlerDuration:
                    return DpaCoreThemedIcons.AspHandlerDuration.Id;
                case IssueType.AspViewComponentDuration:
                    return DpaCoreThemedIcons.AspViewComponentDuration.Id;
                // As in the other two maps, unmapped values throw instead of returning a default
                // icon.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
