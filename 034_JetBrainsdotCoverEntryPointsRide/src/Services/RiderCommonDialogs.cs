/*
 * Implements the legacy common-dialogs view on Rider's frontend models. Yes/no questions go as a
 * blocking message box over the message-box model. Errors go as a notification instead of a modal
 * box. Save prompts go through the shared file-dialog service. All three models are injected and
 * checked for null once, in the constructor.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.dotCover.Core.Util;
using JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.Resources;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Rider.Model.Notifications;
using JetBrains.Util;
using RdMessageBoxResponse = JetBrains.Rider.Model.MessageBox.RdMessageBoxResponse;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Services;

[SnapshotPresentationComponent]
internal class RiderCommonDialogs : Legacy.Infrastructure.Views.Interface.ICommonDialogsView
{
  /// <summary>
  /// Both timeouts are set to TimeSpan.MaxValue, so the synchronous message-box call waits however
  /// long the user takes to answer.
  /// </summary>
  private static readonly RpcTimeouts ourEndlessTimeout = new RpcTimeouts(TimeSpan.MaxValue, TimeSpan.MaxValue);
  private readonly MessageBoxModel myMessageBoxModel;
  private readonly NotificationsModel myNotificationsModel;
  private readonly ICommonFileDialogs myCommonFileDialogs;

  public RiderCommonDialogs([NotNull] MessageBoxModel messageBoxModel,
    [NotNull] NotificationsModel notificationsModel,
    [NotNull] ICommonFileDialogs commonFileDialogs)
  {
    // A null model fails here at construction, so the dialog methods need no null checks of their
    // own.
    myMessageBoxModel = messageBoxModel.AssertNotNull(nameof(messageBoxModel));
    myNotificationsModel = notificationsModel.AssertNotNull(nameof(notificationsModel));
    myCommonFileDialogs = commonFileDialogs.AssertNotNull(nameof(commonFileDialogs));
  }

  public bool ShowYesNoDialog(string message)
  {
    var messageBoxModel = new RdMessageBoxModel(message, Strings.UnitTestsCoverage_Text, RdMessageBoxType.YES_NO, RdMessageBoxIconType.QUESTION);
    // Sync blocks the calling thread until the frontend returns a response.
    var result = myMessageBoxModel.MessageBox.Sync(messageBoxModel, ourEndlessTimeout);
    // Any response other than YES, including a dismissed box, counts as "no".
    return result == RdMessageBoxResponse.YES;
  }

  public void ShowErrorDialog(string errorMessage)
  {
    // The error goes out as a notification with an INFO entry type and the coverage title, and no
    // hyperlinks are attached.
    var notificationModel = new NotificationModel(null, Strings.UnitTestsCoverage_Text, errorMessage, true, RdNotificationEntryType.INFO, new List<NotificationHyperlink>(), null, null);
    myNotificationsModel.Notification(notificationModel);
  }

  public FileSystemPath ShowSaveFileDialog(string title, FileSystemPath initDirectory, string initFilename, string presentName,
    string defaultExtension)
  {
    // If the browse call returns null, FileSystemPath.Empty is returned instead, so callers test
    // for Empty rather than null.
    return myCommonFileDialogs.BrowseForSaveFile(title, ChooseFileType.Add(defaultExtension, presentName), initDirectory,
      initFilename) ?? FileSystemPath.Empty;
  }
}
