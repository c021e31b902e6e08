/*
 * Defines the menu action that adds the selected unit test elements of the context session to
 * continuous testing. It supplies only the Add mode and the test source. Validity checks, the
 * requirement and the controller call come from DotCoverTestsToContinuousTestingActionBase, which
 * passes appendToCurrentRun false.
 */
using System;
using JetBrains.Application.DataContext;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.Application.UI.Actions;
using JetBrains.DocumentModel;
using JetBrains.DocumentModel.DataContext;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.Feature.Services.Actions;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.Psi.Files;

namespace JetBrains.dotCover.EntryPoints.Common.ContinuousTesting.Actions
{
    [Action(typeof(Strings), "DotCoverAppendTestsToContinuousTestingContextActionText")]
    public class DotCoverAppendTestsToContinuousTestingContextAction : DotCoverTestsToContinuousTestingActionBase
    {
        protected override SessionAction Action => SessionAction.Add;

        protected override UnitTestElements GetUnitTestElements(IDataContext context)
        {
            // A null result makes the base IsValid fail, so Update returns false and Execute does
            // nothing.
            return context.TryGetSelectedUnitTestElementsFromContextSession();
        }
    }
}
