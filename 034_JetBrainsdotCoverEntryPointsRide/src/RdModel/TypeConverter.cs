/*
 * Converts between backend coverage types and their Rd protocol counterparts through ToRd and
 * FromRd extension methods. Target frameworks are sent as their unique string plus a short
 * presentable name, and are rebuilt from the Id alone. Document summary states and data slice
 * types map case by case, and a value with no case throws. The sequence overloads apply the
 * single-value conversion through Select, so each item is converted, and any exception surfaces,
 * only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Presenter.Interface;
using JetBrains.dotCover.Model.Interface.Presentation;
using JetBrains.dotCover.Shared.TargetFrameworks;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Rider.Model;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.RdModel
{
  internal static class TypeConverter
  {
    public static RdDotCoverTargetFrameworkMoniker ToRd(this TargetFrameworkId framework)
    {
      return new RdDotCoverTargetFrameworkMoniker(
        framework.UniqueString, TargetFrameworkPresentableNameProvider.GetShortName(framework));
    }

    public static IEnumerable<RdDotCoverTargetFrameworkMoniker> ToRd(this IEnumerable<TargetFrameworkId> frameworks)
    {
      return frameworks.Select(ToRd);
    }

    /// <summary>
    /// Only Id is read; the presentable short name that ToRd sends is not used to rebuild the
    /// framework.
    /// </summary>
    public static TargetFrameworkId FromRd(this RdDotCoverTargetFrameworkMoniker rdFramework)
    {
      return TargetFrameworkId.Create(rdFramework.Id);
    }

    public static IEnumerable<TargetFrameworkId> FromRd(this IEnumerable<RdDotCoverTargetFrameworkMoniker> rdFrameworks)
    {
      return rdFrameworks.Select(FromRd);
    }

    public static RdDotCoverDocumentSummaryStateType ToRd(this DocumentSummaryState state)
    {
      switch (state)
      {
      case DocumentSummaryState.NotExecuted:
        return RdDotCoverDocumentSummaryStateType.NotExecuted;
      case DocumentSummaryState.NotCovered:
        return RdDotCoverDocumentSummaryStateType.NotCovered;
      case DocumentSummaryState.PartiallyCovered:
        return RdDotCoverDocumentSummaryStateType.PartiallyCovered;
      case DocumentSummaryState.FullyCovered:
        // FullyCovered is the one state whose name differs between the two enums, mapping to
        // Covered.
        return RdDotCoverDocumentSummaryStateType.Covered;
      case DocumentSummaryState.NotLoaded:
        return RdDotCoverDocumentSummaryStateType.NotLoaded;
      default:
        // Any DocumentSummaryState value without a case here throws instead of reaching the
        // protocol.
        throw new ArgumentOutOfRangeException("state", state, "DocumentCoverageState doesn't match");
      }
    }

    public static RdDotCoverDocumentSummaryIndicator ToRd(this IDocumentSummaryPresentation presentation)
    {
      return new RdDotCoverDocumentSummaryIndicator(
        ToRd(presentation.State), presentation.Outdated, presentation.HasUnitTestingInfo,
        presentation.TooltipContent.ToModelRichTextBlock());
    }

    /// <summary>
    /// The lambda binds each element to the IDocumentSummaryPresentation overload above.
    /// </summary>
    private static IEnumerable<RdDotCoverDocumentSummaryIndicator> ToRd(this IEnumerable<DocumentSummaryPresentation> presentations)
    {
      return presentations.Select(x => ToRd(x));
    }

    public static RdDotCoverDataSliceType ToRd(this DataSliceType dataSliceType)
    {
      switch (dataSliceType)
      {
      case DataSliceType.Statements:
        return RdDotCoverDataSliceType.Statements;
      case DataSliceType.Methods:
        return RdDotCoverDataSliceType.Methods;
      case DataSliceType.Namespaces:
        return RdDotCoverDataSliceType.Namespaces;
      case DataSliceType.Types:
        return RdDotCoverDataSliceType.Types;
      default:
        throw new ArgumentException("Unknown data slice type: " + dataSliceType);
      }
    }

    public static IEnumerable<RdDotCoverDataSliceType> ToRd(this IEnumerable<DataSliceType> dataSliceTypes)
    {
      return dataSliceTypes.Select(ToRd);
    }

    /// <summary>
    /// Inverse of the ToRd switch for data slice types; a slice type added to one switch needs a
    /// matching case in the other.
    /// </summary>
    public static DataSliceType FromRd(this RdDotCoverDataSliceType dataSliceType)
    {
      switch (dataSliceType)
      {
      case RdDotCoverDataSliceType.Statements:
        return DataSliceType.Statements;
      case RdDotCoverDataSliceType.Methods:
        return DataSliceType.Methods;
      case RdDotCoverDataSliceType.Namespaces:
        return DataSliceType.Namespaces;
      case RdDotCoverDataSliceType.Types:
        return DataSliceType.Types;
      default:
        throw new ArgumentException("Unknown data slice type: " + dataSliceType);
      }
    }
  }
}
