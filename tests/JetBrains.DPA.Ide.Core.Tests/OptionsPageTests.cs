/*
 * Tests the memory allocations options page. It shows one checkbox per allocation issue type, all
 * checked by default. Unchecking one writes false for that type only to
 * DpaSettings.EnableInspections in the settings context the page was given. The second test checks
 * that the write lands in the page's pending store and not in the application-wide store behind
 * it.
 */
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Settings;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.DPA.Ide.Core.Options;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DPA.Ide.Core.Tests
{
  public class OptionsPageTests
  {
    [Fact]
    public void InspectionSwitchedOffOnThePageIsStoredForItsTypeOnly()
    {
      using var definition = new LifetimeDefinition();
      var store = new InMemorySettingsStore();
      var page = new MemoryAllocationsOptionsPage(definition.Lifetime, new OptionsPageContext(), new OptionsSettingsSmartContext(store),
        new IconHost(), new HelpSystem(), null, new JetBrains.Application.Threading.Threading());
      // Only the checkbox controls are kept, and there is one for each allocation issue type.
      var boxes = page.Controls.Select(control => control.Control).OfType<BeCheckbox>().ToList();
      Assert.Equal(IssueTypeEx.AllocationIssues.Length, boxes.Count);
      Assert.All(boxes, box => Assert.True(box.Property.Value));

      // The box is found by the presented name of its issue type.
      boxes.Single(box => box.Text == IssueType.AllocationLoh.PresentName()).Property.Value = false;
      var enabled = store.GetKey<DpaSettings>(SettingsOptimization.OptimizeDefault).EnableInspections;
      Assert.False(enabled.Get(IssueType.AllocationLoh, true));
      // Unset entries read true through the default, so AllocationClosure staying true shows that
      // only AllocationLoh was written.
      Assert.True(enabled.Get(IssueType.AllocationClosure, true));
    }

    // The options dialog's pending changes: bound to the application-wide store, kept apart until OK.
    private sealed class PendingChanges(ISettingsStore applicationWide) : InMemorySettingsStore, IContextBoundSettingsStore
    {
      /// <summary>
      /// Hides the inherited property so SettingsStore points to the application-wide store, while
      /// this object's own entries hold the edits.
      /// </summary>
      public new ISettingsStore SettingsStore => applicationWide;
    }

    [Fact]
    public void InspectionSwitchGoesThroughThePagesContextOnly()
    {
      using var definition = new LifetimeDefinition();
      var applicationWide = new InMemorySettingsStore();
      var pending = new PendingChanges(applicationWide);
      var page = new MemoryAllocationsOptionsPage(definition.Lifetime, new OptionsPageContext(), new OptionsSettingsSmartContext(pending),
        new IconHost(), new HelpSystem(), null, new JetBrains.Application.Threading.Threading());

      page.Controls.Select(control => control.Control).OfType<BeCheckbox>().Single(box => box.Text == IssueType.AllocationLoh.PresentName())
        .Property.Value = false;
      // The unchecked box is stored in the pending changes given to the page.
      Assert.False(pending.GetKey<DpaSettings>(SettingsOptimization.OptimizeDefault).EnableInspections.Get(IssueType.AllocationLoh, true));
      // The application-wide store still reads the default true, since nothing was written through
      // to it.
      Assert.True(applicationWide.GetKey<DpaSettings>(SettingsOptimization.OptimizeDefault).EnableInspections.Get(IssueType.AllocationLoh, true));
    }
  }
}
