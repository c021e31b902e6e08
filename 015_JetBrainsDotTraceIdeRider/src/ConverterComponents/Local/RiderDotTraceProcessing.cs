/*
 * Builds the Rider panel shown while a snapshot is processed, wiring the processing pipe's
 * progress, messages and warning flags into UI controls. All of the work happens in the
 * constructor: a list of message rows, a progress bar and a details pane form a splitter, and a
 * button row sits below them, all packed into the Data payload. A counter row with a ticking
 * timestamp and a live percentage stays last in the list until progress completes. Each incoming
 * pipe message becomes a static row stamped with the elapsed seconds, and errors of two version
 * cases also raise an incompatible-version notification.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Icons.CommonThemedIcons;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.DotTrace.DataStructures.Snapshot;
using JetBrains.DotTrace.DalInterface.Timeline.Processing;
using JetBrains.DotTrace.Features.ConverterComponents.Local;
using JetBrains.DotTrace.Features.Processing.Timeline;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Icons;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Rider.ConverterComponents.Local
{
  [SnapshotConvertorComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class RiderDotTraceProcessing : IBeSnapshotBuilder
  {
    private static readonly IconId ourErrorIcon = CommonThemedIcons.ErrorOn.Id;
    private static readonly IconId ourWarningIcon = CommonThemedIcons.Warning.Id;

    /// <summary>
    /// One list row; each IsXDynamic flag picks whether the static string or the property is shown
    /// for that column, so only one field of each pair is expected to be set.
    /// </summary>
    private class MessageItem
    {
      public bool IsTimestampDynamic;
      public string StaticTimestamp;
      public Property<string> DynamicTimestamp;

      [CanBeNull]
      public IconModel Icon;

      public bool IsMessageDynamic;
      public string StaticMessage;
      public Property<string> DynamicMessage;
    }

    public BeControl Data { get; }

    public RiderDotTraceProcessing(Lifetime lifetime, IconHostBase iconHost, [NotNull] SnapshotProcessorComponent snapshotProcessorComponent,
                                   ISolution solution, NotificationsModel notificationsModel)
    {
      var model = snapshotProcessorComponent.ProcessingPipe;
      var detailsStyle = TextStyle.Default;
      detailsStyle.FontStyle = JetFontStyles.Italic;
      var detailsLabel = new RichText(UIResources.SnapshotProcessing_SelectRowToSeeDetails,
        detailsStyle).GetBeRichText(null, true);
      var detailsLayout = BeControls.GetGrid(GridOrientation.Vertical,
        (detailsLabel, BeSizingType.FixedSize),
        (new BeSpacer(), BeSizingType.Auto));
      var messages = new ListEvents<MessageItem>(lifetime, "MessagesViewList");

      // The counter row is added under this sub-lifetime, and terminating it on completion ends
      // that row's lifetime in the list along with the one-slot offset used when inserting
      // messages.
      var counterLifetimeDef = lifetime.CreateSubLifetimeDefinition("CounterRow");
      var counter = 0;
      var counterMessage = new MessageItem
      {
        IsTimestampDynamic = true,
        DynamicTimestamp = new Property<string>("DynamicTimestamp", FormatSecondsToTime(counter)),
        IsMessageDynamic = true,
        DynamicMessage = new Property<string>("DynamicMessage", UIResources.SnapshotProcessing_Processing_RowText)
      };

      // Advances the elapsed seconds once a second for the whole panel lifetime; the shared
      // counter also stamps every new message row, so a message arriving after 75 ticks reads
      // 00:01:15.
      TimerUtil.CreateTimer(lifetime, TimeSpan.FromSeconds(1), () =>
      {
        counter++;
        counterMessage.DynamicTimestamp.Value = FormatSecondsToTime(counter);
      });

      // Rewrites the counter row's text with the latest progress value formatted into the
      // percentage string.
      model.Progress.Value.Subscribe(lifetime, v =>
      {
        counterMessage.DynamicMessage.Value = string.Format(UIResources.SnapshotProcessing_ProcessingWithPercent_RowText, v);
      });

      messages.Add(counterLifetimeDef.Lifetime, counterMessage);

      model.Progress.State.Subscribe(lifetime, s =>
      {
        if (s == AsyncComputationState.Completed)
        {
          counterLifetimeDef.Terminate();
        }
      });

      model.Messages.AddRemove.Advise_Add(lifetime, args =>
      {
        var message = args.Value;

        // Only the two version-mismatch cases raise a notification; the error is still added as a
        // row below.
        if (message.Type == MessageType.Error)
        {
          var error = message.ErrorMessage;
          if (error.Case == ErrorCase.DotTraceVersionFuture)
          {
            Notifications.ShowIncompatibleDotTraceVersionError(solution, notificationsModel,
              UIResources.FailedToOpenSnapshot_SnapshotNewerThanViewer + UIResources.SnapshotOpening_DownloadLatestRider);
          }

          if (error.Case == ErrorCase.DotTrace241)
          {
            Notifications.ShowIncompatibleDotTraceVersionError(solution, notificationsModel,
              UIResources.FailedToOpenSnapshot_DownloadDotTrace241_Notification + 
              UIResources.SnapshotOpening_DownloadDotTrace241);
          }
        }
        
        // Unknown message types throw here, before anything is inserted; Info rows get no icon.
        var icon = message.Type switch
        {
          MessageType.Info => null,
          MessageType.Warning => ourWarningIcon,
          MessageType.Error => ourErrorIcon,
          MessageType.CaughtException => ourWarningIcon,
          _ => throw new ArgumentOutOfRangeException()
        };
        
        // While the counter row is alive it is the last item, so inserting at Count - 1 keeps it
        // at the bottom: with three rows, a new message goes to index 2. After completion the
        // offset is 0 and messages simply append.
        messages.Insert(messages.Count - (counterLifetimeDef.Lifetime.IsAlive ? 1 : 0), new MessageItem
        {
          StaticTimestamp = FormatSecondsToTime(counter),
          Icon = iconHost.Transform(icon),
          StaticMessage = Present(message),
        });
      });

      var marginSize = (BeMarginType.Horizontal, 5);
      var listControl = messages.GetBeList(lifetime, (nodeLifetime, node, properties) =>
      {
        // Selecting a row copies its static message into the details label beside the list.
        properties.Selected.Change.Advise_HasNew(nodeLifetime, v =>
        {
          if (v.New)
          {
            detailsLabel.SetText(node.StaticMessage);
          }
        });

        var treeLayout = BeControls.GetEmptyGrid(GridOrientation.Horizontal);
        // Dynamic columns flow the property into the label for the row's lifetime, so timer and
        // progress updates show without rebuilding the row.
        if (node.IsTimestampDynamic)
        {
          var dynamicTimestamp = node.DynamicTimestamp.Value.GetBeLabel();
          dynamicTimestamp.ControlId.Value = "LabelId";
          node.DynamicTimestamp.FlowIntoRd(nodeLifetime, dynamicTimestamp.Text);
          treeLayout.AddElement(dynamicTimestamp, BeSizingType.FixedSize);
        }
        else
        {
          treeLayout.AddElement(node.StaticTimestamp.GetBeLabel(), BeSizingType.FixedSize);
        }

        if (node.Icon != null)
        {
          treeLayout.AddElement(node.Icon.GetBeIcon(), BeSizingType.FixedSize);
        }

        if (node.IsMessageDynamic)
        {
          var dynamicMessage = node.DynamicMessage.Value.GetBeLabel();
          dynamicMessage.ControlId.Value = "MessageLabelId";
          node.DynamicMessage.FlowIntoRd(nodeLifetime, dynamicMessage.Text);
          treeLayout.AddElement(dynamicMessage, BeSizingType.Auto);
        }
        else
        {
          treeLayout.AddElement(node.StaticMessage.GetBeLabel(), BeSizingType.Auto);
        }

        return new List<BeControl>
        {
          treeLayout.WithMargin(BeMargins.Create(marginSize))
        };
      },
      new TreeConfiguration(BeTreeSelection.Single, ChildOffsetSize.Offset),
      "MessagesBeList");
      // Keeps the newest message and the counter row in view as rows are added.
      listControl.Configuration.AutoScroll.Value = BeScrollSettings.ScrollToEnd;

      var progress = new BeProgressBar();
      // Progress arrives as a percentage and the bar takes a fraction, so 42 becomes 0.42.
      model.Progress.Value.AsSyncDataProvider().BindToRd(lifetime, progress.Value, (_, d) => d / 100d);

      var splitter = BeControls.GetEmptyGrid(GridOrientation.Vertical).AddElement(progress, BeSizingType.FixedSize)
        .AddElement(listControl, BeSizingType.Auto)
        .GetSplitControl(detailsLayout);

      var buttonsLayout = BeControls.GetGrid(GridOrientation.Horizontal);
      var openButton = BeControls.GetButton(UIResources.SnapshotProcessing_ShowSnapshot_ButtonText, lifetime,
        () => model.ActivateDespiteWarnings.Value = true);
      // The button, which sets ActivateDespiteWarnings, is enabled only when processing finished
      // without errors and there are warnings.
      model.FinishedNoErrors.And(model.HasWarnings).BindToRd(lifetime, openButton.Enabled);

      buttonsLayout.AddElement(openButton, BeSizingType.FixedSize);
      var warningInformation = UIResources.SnapshotProcessing_UnreliableDataInSnapshot.ToModelRichText().GetBeRichText();
      warningInformation.Icon.Value = iconHost.Transform(ourWarningIcon);
      // The unreliable-data note is collapsed, not just hidden, when there are no warnings, so it
      // takes no space in the button row.
      model.HasWarnings.BindToRd(lifetime, warningInformation.Visible,
        (_, v) => v ? ControlVisibility.Visible : ControlVisibility.Collapsed);
      buttonsLayout.AddElement(warningInformation, BeSizingType.FixedSize);

      var buttonsMargin = BeMargins.Create(marginSize, marginSize, marginSize, marginSize);

      var buildPayload = new BeProcessing(buttonsLayout.WithMargin(buttonsMargin), splitter);
      
      Data = buildPayload;
    }

    /// <summary>
    /// Gives the text for a message row and for the details pane. For errors, an explicit message
    /// wins over the case-based text, and an unlisted case falls back to a text naming the case.
    /// </summary>
    private static string Present(Message message)
    {
      return message.Type switch
      {
        MessageType.Info => message.InfoMessage.Message,
        MessageType.Warning => CommonMessagePresenters.PresentWarning(message.WarningMessage),
        MessageType.CaughtException => CommonMessagePresenters.PresentCaughtException(message.CaughtException),
        MessageType.Error => PresentError(),
        _ => throw new ApplicationException("Unreachable"),
      };

      string PresentError()
      {
        var error = message.ErrorMessage;
        if (error.Message != null)
        {
          return error.Message;
        }

        return error.Case switch
        {
          ErrorCase.DotTrace241 => UIResources.FailedToOpenSnapshot_DownloadDotTrace241_Notification,
          ErrorCase.DotTraceVersionFuture => UIResources.FailedToOpenSnapshot_SnapshotNewerThanViewer,
          _ => $"Unknown error of type: {error.Case}"
        };
      }
    }

    /// <summary>
    /// Uses the invariant "c" TimeSpan format, so 75 gives "00:01:15", padded with two spaces to
    /// separate the timestamp from the next column.
    /// </summary>
    private string FormatSecondsToTime(int seconds)
    {
      return TimeSpan.FromSeconds(seconds).ToString("c") + "  ";
    }
  }
}
