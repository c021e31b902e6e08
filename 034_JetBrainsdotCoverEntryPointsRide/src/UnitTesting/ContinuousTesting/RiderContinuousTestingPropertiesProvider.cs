/*
 * Publishes dotCover's continuous testing modes to the current solution's unit-test host when the
 * component is created. Three modes (run all, run new and outdated, and cover new and outdated)
 * are converted to protocol descriptors with the icon host. They are then appended, in that order,
 * to the host's list of available run modes.
 */
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ContinuousTesting;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Backend.Platform.Icons;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ContinuousTesting
{
	  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
	  internal class RiderContinuousTestingPropertiesProvider
	  {
	    public RiderContinuousTestingPropertiesProvider(SolutionModel solutionModel, IconHost iconHost)
	    {
	      // The order of this list sets the order in which the modes are added to the host.
	      var list = new List<RdContinuousTestingModeDescriptor>
	      {
	        DotCoverContinuousTestingModes.RunAll.ToRd(iconHost),
	        DotCoverContinuousTestingModes.RunNewAndOutdated.ToRd(iconHost),
	        DotCoverContinuousTestingModes.CoverNewAndOutdated.ToRd(iconHost)
	      };
	      var rdContinuousTestingProperties =
	        solutionModel.GetCurrentSolution().GetRdUnitTestHost().ContinuousTestingProperties;
	      rdContinuousTestingProperties.AvailableRunModes.AddRange((IEnumerable<RdContinuousTestingModeDescriptor>) list);
	    }
	  }
}
