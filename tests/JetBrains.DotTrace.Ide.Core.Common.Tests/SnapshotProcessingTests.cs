/*
 * Drives the processing view by writing progress and messages into the processing pipe of a
 * SnapshotProcessorComponent, then reading back the view's progress bar, message rows and buttons.
 * The checks run in a fixed order over shared state: a running state with a warning, then
 * completion with an info message, then a click on the open button, then an error. Every step acts
 * on the same pipe, so each assertion depends on what the earlier steps left there.
 */
using System;
using System.Linq;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DotTrace.DalInterface.Timeline.Processing;
using JetBrains.DotTrace.Features.ConverterComponents.Local;
using JetBrains.DotTrace.Ide.Rider.ConverterComponents.Local;
using JetBrains.IDE.UI;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class SnapshotProcessingTests
{
  [Fact]
  public void ProcessingShowsProgressAndMessagesAndOffersTheSnapshotDespiteWarnings()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var solution = ide.OpenSolution();
    using var lifetime = new LifetimeDefinition();
    var processor = new SnapshotProcessorComponent(lifetime.Lifetime);
    var pipe = processor.ProcessingPipe;
    // The controls are found by position. The splitter's first pane is a grid whose child 0 is the
    // progress bar and child 1 is the message tree. Child 0 of the buttons grid is the open
    // button.
    var view = (BeProcessing) new RiderDotTraceProcessing(lifetime.Lifetime, new IconHostBase(), processor, solution, ide.Notifications).Data;
    var split = (BeSplitter) view.Content;
    var progress = (BeProgressBar) ((BeGrid) split.First).Children[0];
    var messages = (BeTreeGrid) ((BeGrid) split.First).Children[1];
    var buttons = (BeGrid) view.Buttons;
    var open = (BeButton) buttons.Children[0];
    // Turns each row's first cell into one string. Labels give their trimmed text, icons give
    // "icon" and anything else gives "?", all joined with "|".
    string[] Rows() => messages.Rows.Select(r => string.Join("|", ((BeGrid) r.Cells[0]).Children.Select(c => c switch
    {
      BeLabel label => label.Text.Value.Trim(),
      BeIcon => "icon",
      _ => "?"
    }))).ToArray();

    pipe.Progress.State.Value = AsyncComputationState.Running;
    pipe.Progress.Value.Value = 45;
    pipe.Messages.Add(new Message(MessageType.Warning) { WarningMessage = new WarningMessage("Clock skew") });
    // The pipe's value 45 shows on the bar as 0.45, a fraction of 1.
    Assert.Equal(0.45, progress.Value.Value);
    // While the state is Running, a processing row with the current percentage comes after the
    // messages received so far.
    Assert.Equal(new[] { "00:00:00|icon|Clock skew", "00:00:00|Processing... 45%" }, Rows());
    Assert.False(open.Enabled.Value);

    pipe.Progress.State.Value = AsyncComputationState.Completed;
    pipe.Messages.Add(new Message(MessageType.Info) { InfoMessage = new InfoMessage("Done") });
    // After completion the processing row is gone and the info message takes its place at the end.
    Assert.Equal(new[] { "00:00:00|icon|Clock skew", "00:00:00|Done" }, Rows());
    Assert.True(open.Enabled.Value);
    // The second child of the buttons grid is only checked for visibility once processing has
    // completed.
    Assert.Equal(ControlVisibility.Visible, buttons.Children[1].Visible.Value);
    open.Click.Fire();
    // Clicking open while a warning is listed sets the pipe's ActivateDespiteWarnings flag.
    Assert.True(pipe.ActivateDespiteWarnings.Value);

    // An error turns the button off; a snapshot newer than the viewer is also told in a notification.
    pipe.Messages.Add(new Message(MessageType.Error) { ErrorMessage = new ErrorMessage(ErrorCase.DotTraceVersionFuture) });
    Assert.False(open.Enabled.Value);
    Assert.Equal("00:00:00|icon|Failed to open snapshot snapshot newer than viewer", Rows().Last());
    Assert.Single(ide.Notifications.Shown);
  }
}
