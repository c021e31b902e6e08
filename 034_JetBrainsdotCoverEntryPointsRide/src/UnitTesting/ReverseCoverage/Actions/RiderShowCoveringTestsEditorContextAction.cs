/*
 * Declares the editor's covering-tests navigation command. Its behaviour comes from the generic
 * base, driven by the covering-tests context provider, and its updates are marked as needing the
 * main thread.
 */
using JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.Resources;
using JetBrains.ReSharper.Feature.Services.Navigation.ContextNavigation;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.UnitTesting.ReverseCoverage.Actions
{
  [Action(typeof(Strings), "ShowCoveringTestsActionText")]
  internal class RiderShowCoveringTestsEditorContextAction :
    ContextNavigationActionBase<RiderShowCoveringTestsEditorContextProvider>, INeedMainThreadToUpdateAction
  {
  }
}
