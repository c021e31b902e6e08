/*
 * Declares a code-insights provider that creates covering-tests highlightings from a declared
 * element name, unit-test coverage details and a document range. It also declares the highlighting
 * contract, which exposes the element name and the coverage details.
 */
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Daemon.CodeInsights;
using JetBrains.ReSharper.Feature.Services.Daemon;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.CodeInsights
{
    internal interface ICoveringTestsCodeInsightsProvider : ICodeInsightsProvider
    {
        ICoveringTestsCodeInsightsHighlighting CreateHighlighting(string declaredElementName, IUnitTestsCoverageDetails coverageDetails, DocumentRange range);
    }

    internal interface ICoveringTestsCodeInsightsHighlighting : IHighlighting
    {
        string DeclaredElementName { get; }
        IUnitTestsCoverageDetails CoverageDetails { get; }
    }
}
