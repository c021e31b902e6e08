/*
 * Extension helpers for IssueType. Two switch methods map each listed type to a localized string
 * from Strings: one for general display and one for options. Static fields describe the enum's
 * value range and sort the types into allocation, SQL and ASP groups. Both switches throw
 * ArgumentOutOfRangeException for any value they do not list, so a new enum member needs a case in
 * each.
 */
using System;
using System.Linq;
using JetBrains.Util;
using DPA.Core.Resources;

namespace DPA.Core.Model
{
  public static class IssueTypeEx
  {
    public static string PresentName(this IssueType type)
    {
      switch (type)
      {
        case IssueType.AllocationClosure:
          return Strings.IssueTypeName_ClosureAllocation;
        case IssueType.AllocationLoh:
          return Strings.IssueTypeName_LohAllocation;
        case IssueType.AllocationTopSoh:
          return Strings.IssueTypeName_SohAllocation;
        case IssueType.SqlCommandCount:
          return Strings.IssueTypeName_SqlCommandCount;
        case IssueType.SqlRecordCount:
          return Strings.IssueTypeName_SqlRecordCount;
        case IssueType.SqlConnectionCount:
          return Strings.IssueTypeName_SqlConnectionCount;
        case IssueType.SqlCommandDuration:
          return Strings.IssueTypeName_SqlCommandDuration;
        case IssueType.AspControllerActionDuration:
          return Strings.IssueTypeName_AspControllerActionDuration;
        case IssueType.AspHandlerDuration:
          return Strings.IssueTypeName_AspHandlerDuration;
        case IssueType.AspViewComponentDuration:
          return Strings.IssueTypeName_AspViewComponentDuration;
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }

    /// <summary>
    /// Follows PresentName case for case but reads the IssueTypeOptionsName_ resources; the two
    /// switches must be kept in step.
    /// </summary>
    public static string OptionsPresentName(this IssueType type)
    {
      switch (type)
      {
        case IssueType.AllocationClosure:
          return Strings.IssueTypeOptionsName_ClosureAllocation;
        case IssueType.AllocationLoh:
          return Strings.IssueTypeOptionsName_LohAllocation;
        case IssueType.AllocationTopSoh:
          return Strings.IssueTypeOptionsName_SohAllocation;
        case IssueType.SqlCommandCount:
          return Strings.IssueTypeOptionsName_SqlCommandCount;
        case IssueType.SqlRecordCount:
          return Strings.IssueTypeOptionsName_SqlRecordCount;
        case IssueType.SqlConnectionCount:
          return Strings.IssueTypeOptionsName_SqlConnectionCount;
        case IssueType.SqlCommandDuration:
          return Strings.IssueTypeOptionsName_SqlCommandDuration;
        case IssueType.AspControllerActionDuration:
          return Strings.IssueTypeOptionsName_AspControllerActionDuration;
        case IssueType.AspHandlerDuration:
          return Strings.IssueTypeOptionsName_AspHandlerDuration;
        case IssueType.AspViewComponentDuration:
          return Strings.IssueTypeOptionsName_AspViewComponentDuration;
        default:
          throw new ArgumentOutOfRangeException(nameof(type), type, null);
      }
    }

    /// <summary>
    /// Both values are computed once, at class initialization, from the enum's defined values.
    /// MaxIssueTypeValue is the largest numeric value and IssueTypesCount the number of members, so
    /// they differ when values have gaps: values 0, 1 and 5 give a max of 5 but a count of 3.
    /// </summary>
    public static int MaxIssueTypeValue = (int)EnumEx.GetValues<IssueType>().Max();
    public static int IssueTypesCount = EnumEx.GetValues<IssueType>().Length;

    /// <summary>
    /// The three group arrays together list the ten types handled by the switches, each type in
    /// exactly one group.
    /// </summary>
    public static IssueType[] AllocationIssues = new[]
    {
      IssueType.AllocationClosure,
      IssueType.AllocationLoh,
      IssueType.AllocationTopSoh,
    };

    public static IssueType[] SqlIssues = new[]
    {
      IssueType.SqlCommandDuration,
      IssueType.SqlConnectionCount,
      IssueType.SqlCommandCount,
      IssueType.SqlRecordCount,
    };

    public static IssueType[] AspIssues = new[]
    {
      IssueType.AspControllerActionDuration,
      IssueType.AspHandlerDuration,
      IssueType.AspViewComponentDuration,
    };
  }
}
