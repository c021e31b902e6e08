/*
 * Extends RiderAlertUser with two dialog interfaces. ShowMessageDialog uses the same MessageBox
 * call and resolves to true only for Ok or Yes. The view-model methods build a
 * RiderUserModalWindow, hook a close-request handler and the window's lifetime termination, then
 * block in SyncWait until that lifetime ends. A wait-for-profiling dialog is never shown; the call
 * only polls for a result. File, text-edit, content and wizard dialogs throw
 * NotImplementedException or NotSupportedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Interactivity;
using JetBrains.Application;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Threading;
using JetBrains.Util;

namespace JetBrains.Profilers.Components;

public class RiderDialog : RiderAlertUser, JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs.IDialogService, dotMemory.Presentation.Interface.Standalone.IUserInteraction
{
  public RiderDialog(MessageBoxModel model, Lifetime lifetime) : base(model, lifetime) {}
  
  #region JetBrains.Profiler.Home.Presentation.Common.Controls.Dialogs.IDialogService
  
  public Task<TextEditDialogResult> ShowTextEditDialog(string text, object? owner = null, DialogOptions? options = null)
  {
    throw new NotImplementedException();
  }
  
  /// <summary>
  /// The owner argument is ignored, and options map through the local ConvertType, which yields
  /// only OkCancel, YesNo or Ok.
  /// </summary>
  public Task<bool> ShowMessageDialog(string message, string caption, MessageBoxOptions options, object owner = null)
  {
    var rdMessageBoxType = ConvertType(options);
    var tcs = new TaskCompletionSource<bool>();
    var request = new RdMessageBoxModel(message, caption, rdMessageBoxType);
    myModel.MessageBox.Start(myLifetime, request).Result.Advise(myLifetime, taskRes =>
    {
      switch (taskRes.Status)
      {
        case RdTaskStatus.Success:
          // Ok and Yes become true; No and Cancel become false.
          tcs.SetResult(taskRes.Result is (RdMessageBoxResponse.Ok or RdMessageBoxResponse.Yes));
          break;
        case RdTaskStatus.Faulted:
          tcs.SetException(taskRes.Error);
          break;
        case RdTaskStatus.Canceled:
          tcs.SetCanceled();
          break;
      }
    });
        
    // The task is returned at once. Callers get the answer by awaiting it, and it faults or
    // cancels along with the remote call.
    return tcs.Task;
  }

  public Task<ContentDialogResult<TContent>> ShowContentDialog<TContent>(TContent content, object? owner = null, DialogOptions? options = null) where TContent : class
  {
    throw new NotSupportedException();
  }
  
  public Task<ContentDialogResult<TContent>?> ShowContentDialogOptional<TContent>(TContent content,
    IDataController<bool> alwaysShow, string alwaysShowText, object owner = null, DialogOptions? options = null) where TContent : class
  {
    throw new NotSupportedException();
  }

  public Task<string?> ShowSaveFileDialog(object? owner = null, SaveFileDialogOptions? options = null)
  {
    throw new NotImplementedException();
  }

  public Task<string?> ShowOpenFileDialog(object? owner = null, OpenFileDialogOptions? options = null)
  {
    throw new NotImplementedException();
  }

  public Task<string?> ShowOpenFolderDialog(object? owner = null, OpenFolderDialogOptions? options = null)
  {
    throw new NotImplementedException();
  }

  public Task<bool> ShowWizardDialog(Lifetime lifetime, IWizardPage[] pages, object? owner = null, WizardOptions? options = null)
  {
    throw new NotSupportedException();
  }
  
  #endregion

  #region dotMemory.Presentation.Interface.Standalone.IUserInteraction
  
  /// <summary>
  /// Blocks until the window closes and returns Yes only if dialogVm.Confirmed is true when the
  /// window lifetime terminates; otherwise it keeps the preset No.
  /// </summary>
  public dotMemory.Presentation.Interface.Standalone.InteractionResult ShowDialogInteraction(dotMemory.Presentation.Interface.Standalone.IUserInteractionDialogVm dialogVm)
  {
    var result = dotMemory.Presentation.Interface.Standalone.InteractionResult.No;
    // Declared before it is assigned, so the handler below can dispose its own registration on the
    // first close request.
    IDisposable? subscription = null;
    var dialog = new DotMemory.Rider.GUI.Views.UserDialogs.RiderUserModalWindow(dialogVm, dialogVm.Title);
    // The handler ignores its arguments, so any close request that reaches it closes this dialog.
    subscription = dotMemory.Avalonia.GUI.Common.Events.WindowCloseRequestedRoutedEventArgs.AddHandler(handler: (_, _) =>
    {
      subscription?.Dispose();
      dialog.Close();
    });
    dialog.WindowLifetime.OnTermination(() =>
    {
      result = dialogVm.Confirmed
        ? dotMemory.Presentation.Interface.Standalone.InteractionResult.Yes
        : dotMemory.Presentation.Interface.Standalone.InteractionResult.No;
    });
    
    SyncWait(dialog.WindowLifetime);

    return result;
  }
  
  /// <summary>
  /// Picks a title by the view model's interface, with the first match winning; an unmatched view
  /// model gets the fixed fallback string.
  /// </summary>
  private static string ChooseWindowTitle(dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm dialogVm)
  {
    switch (dialogVm)
    {
      case dotMemory.Presentation.Interface.Standalone.SnapshotByTrigger.ISnapshotByTriggerControlPanelVm:
        return dotMemory.Resources.TextResources.Automation_Title;
      case dotMemory.Presentation.Interface.Standalone.Dumps.IDacNotFoundDialogVm:
        return dotMemory.Resources.TextResources.DacNotFoundDialog_Title;
      case dotMemory.Presentation.Interface.Standalone.Dumps.IDebuggerLibsInfoDialogVm:
        return dotMemory.Resources.TextResources.DebuggerLibsInfoDialog_Title;
      case dotMemory.Presentation.Interface.Standalone.Dumps.IPortableExeErrorDialogVm:
        return dotMemory.Resources.TextResources.DebuggerLibsInfoDialog_Title;
      case dotMemory.Presentation.Interface.Standalone.IdeNavigation.INavigateToDeclarationDialogVm:
        return dotMemory.Resources.TextResources.NavigateToDeclaration_Dialog_Title;
    }
    return "dotMemory";
  }

  public dotMemory.Presentation.Interface.Common.Dialogs.DialogResult ShowDialog(dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm dialogVm)
  {
    // A result requested before the call is returned at once, with no window created; Default
    // means no result has been requested yet.
    if (dialogVm.DialogResultChangeRequested.Value != dotMemory.Presentation.Interface.Common.Dialogs.DialogResult.Default)
    {
      return dialogVm.DialogResultChangeRequested.Value;
    }

    // This dialog kind is never displayed; the call only waits until the view model publishes a
    // result.
    if (dialogVm is dotMemory.Presentation.Interface.Standalone.MainView.IWaitForProfilingFinishedDialogVm)
    {
      return WaitTillProfilingFinished(dialogVm);
    }
    
    var dialog = new DotMemory.Rider.GUI.Views.UserDialogs.RiderUserModalWindow(dialogVm, ChooseWindowTitle(dialogVm));
    
    var subscription = dotMemory.Avalonia.GUI.Common.Events.WindowCloseRequestedRoutedEventArgs.AddHandler(handler: (_, _) => dialog.Close());
    dialog.WindowLifetime.OnTermination(() => subscription.Dispose());
    dialogVm.DialogResultChangeRequested.Change.Advise_NoAcknowledgement(dialog.WindowLifetime, args =>
    {
      if (!args.HasNew)
      {
        return;
      }
    });
    
    SyncWait(dialog.WindowLifetime);

    // Returns whatever the view model holds after the window closes. This can still be Default if
    // the dialog closed through a close request without a result.
    return dialogVm.DialogResultChangeRequested.Value;
  }
  
  /// <summary>
  /// Polls every 100 ms and pumps the dispatcher each time, so handlers on this thread can set the
  /// flag. Pump exceptions are only traced. The method returns once a change event carrying a new
  /// value arrives.
  /// </summary>
  private dotMemory.Presentation.Interface.Common.Dialogs.DialogResult WaitTillProfilingFinished(dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm dialogVm)
  {
    var finished = false;
    dialogVm.DialogResultChangeRequested.Change.Advise_NoAcknowledgement(Lifetime.Eternal, args =>
    {
      if (args.HasNew) finished = true;
    });
    while (!finished)
    {
      try
      {
        JetDispatcher.PumpMessagesOnce();
      }
      catch (Exception exception)
      {
        myLogger.Trace(exception);
      }
      Thread.Sleep(100);
    }
    return dialogVm.DialogResultChangeRequested.Value;
  }

  /// <summary>
  /// Blocks until the window closes. Either side can end the dialog: Closed closes the window, and
  /// the window's termination calls TryClose.
  /// </summary>
  public void ShowModal(dotMemory.Presentation.Interface.Standalone.IModalVm modalVm)
  {
    var dialog = new DotMemory.Rider.GUI.Views.UserDialogs.RiderUserModalWindow(modalVm, modalVm.Title);

    // Close the dialog when the view model requests it
    EventHandler closeHandler = (sender, args) => dialog.Close();
    modalVm.Closed += closeHandler;

    dialog.WindowLifetime.OnTermination(() =>
    {
      // Unsubscribing first means a Closed event raised during TryClose cannot call dialog.Close
      // on a window that is already going away.
      modalVm.Closed -= closeHandler;
      modalVm.TryClose();
    });

    SyncWait(dialog.WindowLifetime);
  }

  /// <summary>
  /// Runs a message loop on the calling thread. Each pass processes pending dispatcher work and
  /// then sleeps 2 ms, until the lifetime terminates. The pumping is what lets window events,
  /// including the close, be handled while the caller is blocked.
  /// </summary>
  private static void SyncWait(Lifetime windowLifetime)
  {
    while (windowLifetime.IsAlive)
    {
      JetDispatcher.PumpMessagesOnce();
      Thread.Sleep(2);
    }
  }
  
  #endregion

  /// <summary>
  /// OkCancel is tested before YesNo, so options carrying both bits become OkCancel. No value maps
  /// to YesNoCancel, and any other value falls back to Ok.
  /// </summary>
  protected static RdMessageBoxType ConvertType(MessageBoxOptions options)
  {
    if (options.HasFlag(MessageBoxOptions.OkCancel))
    {
      return RdMessageBoxType.OkCancel;
    }

    if (options.HasFlag(MessageBoxOptions.YesNo))
    {
      return RdMessageBoxType.YesNo;
    }
            
    return RdMessageBoxType.Ok;
  }
}
