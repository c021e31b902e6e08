/*
 * Host provider for running unit tests under dotCover in Rider. Process wrapping and start-info
 * patching go to the DotCoverHostProvider base; this class only adds a Rider-specific availability
 * checker that is consulted after the base check.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Processes;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Common.UnitTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.SolutionCoverage;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.Rider.Backend.Features.UnitTesting;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting
{
    [UnitTestHostProvider(Instantiation.LegacyDefault), UnitTestHostProviderDescriptor(Instantiation.LegacyDefault)]
    internal class RiderCoverageHostProvider : DotCoverHostProvider
    {
        private readonly IRiderUnitTestCoverageAvailabilityChecker myAvailabilityChecker;

        public RiderCoverageHostProvider([NotNull] IUnitTestProcessWrapper unitTestProcessWrapper, [NotNull] IProcessStartInfoPatcher processStartInfoPatcher, [NotNull] IRiderUnitTestCoverageAvailabilityChecker availabilityChecker)
            : base(unitTestProcessWrapper, processStartInfoPatcher)
        {
            // The checker is asserted non-null here, so GetAvailability can call it without
            // checking.
            myAvailabilityChecker = availabilityChecker.AssertNotNull("availabilityChecker");
        }

        /// <summary>
        /// The Rider checker is asked only when the base result is Available; any other base result
        /// is returned unchanged, so the checker's answer can only replace an Available result.
        /// </summary>
        public override HostProviderAvailability GetAvailability(IUnitTestElement element)
        {
            var availability = base.GetAvailability(element);
            if (availability == HostProviderAvailability.Available)
                availability = myAvailabilityChecker.GetAvailability(element);
            return availability;
        }
    }
}
