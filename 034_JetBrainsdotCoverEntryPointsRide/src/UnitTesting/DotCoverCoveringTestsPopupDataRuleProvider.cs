/*
 * Turns the test ids picked in the frontend's covering-tests popup into unit test sessions and
 * their elements for backend actions. Two GetDataRules overloads, one for data constants and one
 * for action timestamps, each answer only their own popup type and return no rules otherwise; both
 * register the same all-tests and selected-tests rules. Each rule's delegate calls
 * GetCoveringTests with the data context, which groups the ids by session, resolves each session
 * and pairs it with a criterion over its element ids. Only the selected-tests rule marks its
 * elements explicit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.DataContext;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.dotCover.EntryPoints.Legacy.SolutionCoverage;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Actions.CoveringTestsPopup;
using JetBrains.Platform.RdFramework.Actions.Backend;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Persistence;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model;
using JetBrains.RdBackend.Common.Features.Actions.AsyncActions.DataRules.Providers;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting
{
    [ShellComponent(Instantiation.DemandAnyThreadSafe)]
    internal class DotCoverCoveringTestsPopupDataRuleProvider : IRdDataRuleProvider, IRiderBackendActionTimestampDataRuleProvider
    {
        /// <summary>
        /// Rule names shared by both GetDataRules overloads, so the two entry points register
        /// identical rules.
        /// </summary>
        private const string CoveringTestsPopupAllTests = "CoveringTestsPopup.AllTests";
        private const string CoveringTestsPopupSelectedTests = "CoveringTestsPopup.SelectedTests";

        public IEnumerable<IDataRule> GetDataRules(RdDataConstant constant)
        {
            var coveringTestsPopup = constant as RdDotCoverCoveringTestsPopupDataConstant;
            if (coveringTestsPopup == null)
                return EmptyList<IDataRule>.Instance;
            // The all-tests rule passes false and the selected-tests rule true, so only the
            // selected ids come back marked explicit.
            return DataRules
                .AddRule(CoveringTestsPopupAllTests, CoveringTestsPopupDataConstants.All_TESTS,
                    dc => GetCoveringTests(dc, coveringTestsPopup.AllTests, false))
                .AddRule(CoveringTestsPopupSelectedTests, CoveringTestsPopupDataConstants.SELECTED_TESTS,
                    dc => GetCoveringTests(dc, coveringTestsPopup.SelectedTests, true));
        }

        /// <summary>
        /// Builds the same pair of rules as the constant overload, but from the ids carried on a
        /// popup action timestamp.
        /// </summary>
        public IEnumerable<IDataRule> GetDataRules(ActionTimestampModel timestampModel)
        {
            var coveringTestsPopup = timestampModel as RdDotCoverCoveringTestsPopupActionTimestamp;
            if (coveringTestsPopup == null)
                return EmptyList<IDataRule>.Instance;
            return DataRules
                .AddRule(CoveringTestsPopupAllTests, CoveringTestsPopupDataConstants.All_TESTS,
                    dc => GetCoveringTests(dc, coveringTestsPopup.AllTests, false))
                .AddRule(CoveringTestsPopupSelectedTests, CoveringTestsPopupDataConstants.SELECTED_TESTS,
                    dc => GetCoveringTests(dc, coveringTestsPopup.SelectedTests, true));
        }

        /// <summary>
        /// Returns one pair per session id that resolves to a session; empty input gives an empty
        /// list.
        /// </summary>
        private static IReadOnlyList<Pair<IUnitTestSession, UnitTestElements>> GetCoveringTests(IDataContext context,
            IEnumerable<RdDotCoverCoveringTestId> frontendTestIds, bool explicitTests)
        {
            var solution = context.TryGetSolution();
            // Without a solution or a registered element repository there is nothing to resolve,
            // so an empty list is returned before the session repository is requested.
            if (solution?.TryGetComponent<IUnitTestElementRepository>() == null)
                return EmptyList<Pair<IUnitTestSession, UnitTestElements>>.Instance;

            var repository = solution.GetComponent<IUnitTestSessionRepository>();

            var result = new List<Pair<IUnitTestSession, UnitTestElements>>();
            // Grouping by SessionId turns ids (s1,5), (s1,7), (s2,3) into two entries: s1 with
            // elements 5 and 7, and s2 with element 3.
            foreach ((Guid sessionId, var frontendIds) in frontendTestIds.GroupBy(id => id.SessionId))
            {
                var session = repository.GetById(sessionId);
                // A session id the repository does not return is skipped, so its ids are dropped
                // instead of failing the whole result.
                if (session == null)
                    continue;

                // Frontend element ids are cast to the typed Int32<IUnitTestElement> that
                // TestElementCriterion and UnitTestElements take.
                var elementIds = frontendIds
                    .Select(id => (Int32<IUnitTestElement>)id.ElementId)
                    .ToArray();

                // With explicitTests set, the same ids are also passed as explicit tests;
                // otherwise the explicit set is empty.
                var explicitTestIds = explicitTests
                    ? elementIds
                    : Enumerable.Empty<Int32<IUnitTestElement>>();

                result.Add(
                    Pair.Of(session,
                        new UnitTestElements(TestElementCriterion.From(elementIds), explicitTestIds)));
            }

            return result;
        }
    }
}
