/*
 * Shows message boxes through the Rider message box protocol model and turns the answers into
 * dialog command IDs. Alert makes a blocking call with no time limit. AlertAsync starts the call
 * under the stored lifetime and feeds the result into a TaskCompletionSource. Two continuations
 * then handle the outcome: one passes on the converted answer and the other passes on Cancel. Both
 * methods use ConvertType to choose the buttons and ConvertResponse to map the answers back. The
 * icon is always Question.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Common.Util.ViewModel.ModalWindows;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Platform.MessageBox;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DotTrace.Ide.Rider.ShellComponents
{
  public class RiderAlertUser : IAlertUser
  {
    /// <summary>
    /// Protocol model used for every dialog. Alert and AlertAsync both send through its MessageBox
    /// call.
    /// </summary>
    protected readonly MessageBoxModel myModel;
    protected readonly ILogger myLogger;
    /// <summary>
    /// The lifetime given at construction. AlertAsync uses it for every request, rather than a
    /// lifetime per call.
    /// </summary>
    protected readonly Lifetime myLifetime;

    public RiderAlertUser([NotNull] MessageBoxModel model, Lifetime lifetime)
    {
      myModel = model;
      myLogger = Logger.GetLogger<RiderAlertUser>();
      myLifetime = lifetime;
    }

    /// <summary>
    /// Both values are TimeSpan.MaxValue, so Sync waits as long as the user keeps the dialog open.
    /// </summary>
    private readonly RpcTimeouts myEndlessTimeout = new RpcTimeouts(TimeSpan.MaxValue, TimeSpan.MaxValue);

    public DialogBoxCommandId Alert(string message, MessageBoxFlags flags)
    {
      // ConvertType checks YesNo, then YesNoCancel, then OKCancel, and the first match wins. For
      // example, flags that contain only OKCancel give OkCancel, and flags that match none of
      // these give Ok.
      var type = ConvertType(flags);

      // The title is empty and the icon is fixed, so the flags only choose the buttons.
      var messageModel = new RdMessageBoxModel(message, string.Empty, type, RdMessageBoxIconType.Question);
      // This blocks the calling thread until the frontend answers.
      var result = myModel.MessageBox.Sync(messageModel, myEndlessTimeout);

      // Any answer other than Yes, No, Cancel or Ok throws NotSupportedException here.
      return ConvertResponse(result);
    }

    /// <summary>
    /// Returns at once. The answer reaches the caller only through resultCallback, and without one
    /// the dialog still opens but its outcome is dropped.
    /// </summary>
    public void AlertAsync(string message, MbButton buttons, MbIcon icon, Action<DialogBoxCommandId> resultCallback = null)
    {
      var type = ConvertType(buttons);

      // Turns the rd task result callback into a Task, so TaskContinuationOptions can send success
      // and failure to separate continuations.
      var tcs = new TaskCompletionSource<RdMessageBoxResponse>();

      var messageModel = new RdMessageBoxModel(message, string.Empty, type, RdMessageBoxIconType.Question);
      var taskHost = myModel.MessageBox.Start(myLifetime, messageModel);
      // Maps each of the three handled task statuses onto the TaskCompletionSource, which decides
      // which continuation runs.
      taskHost.Result.Advise(myLifetime, taskRes =>
      {
        switch (taskRes.Status)
        {
          case RdTaskStatus.Success:
            tcs.SetResult(taskRes.Result);
            break;

          case RdTaskStatus.Faulted:
            tcs.SetException(taskRes.Error);
            break;

          case RdTaskStatus.Canceled:
            tcs.SetCanceled();
            break;
        }
      });

      // Runs only when the dialog completed with a response. The callback is started with
      // Task.Run, so it does not run on the continuation's thread.
      tcs.Task.ContinueWith((task, _) =>
      {
        if (resultCallback == null)
          return;

        // Reading Result does not block here, because this continuation runs only after success.
        // If ConvertResponse throws, this continuation task faults and the callback is not called.
        var response = ConvertResponse(task.Result);
        Task.Run(() => resultCallback(response));
      }, null, default, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);

      // Runs for faulted and canceled completions. Both are reported to the callback as Cancel.
      tcs.Task.ContinueWith((task, _) =>
      {
        // With no callback, failures return here before anything is logged.
        if (resultCallback == null)
          return;

        // Only a faulted task has an exception to log. A canceled task is logged with the message
        // alone.
        if (task.IsFaulted)
          myLogger.Error(task.Exception, "Rider dialog request has been failed");
        else
          myLogger.Error("Rider dialog request has been failed");

        Task.Run(() => resultCallback(DialogBoxCommandId.Cancel));
      }, null, default, TaskContinuationOptions.NotOnRanToCompletion, TaskScheduler.Current);
    }

    /// <summary>
    /// Maps the four supported answers one to one. Any other value throws NotSupportedException.
    /// </summary>
    private static DialogBoxCommandId ConvertResponse(RdMessageBoxResponse response)
    {
      switch (response)
      {
        case RdMessageBoxResponse.Yes:
          return DialogBoxCommandId.Yes;

        case RdMessageBoxResponse.No:
          return DialogBoxCommandId.No;

        case RdMessageBoxResponse.Cancel:
          return DialogBoxCommandId.Cancel;

        case RdMessageBoxResponse.Ok:
          return DialogBoxCommandId.Ok;

        default:
          throw new NotSupportedException($"Rider dialog response '{response}' is not supported");
      }
    }

    private static RdMessageBoxType ConvertType(MessageBoxFlags flags)
    {
      // Order matters when several flags are set: YesNo wins over YesNoCancel, and YesNoCancel
      // wins over OKCancel.
      return flags.HasFlag(MessageBoxFlags.YesNo)
        ? RdMessageBoxType.YesNo
        : flags.HasFlag(MessageBoxFlags.YesNoCancel)
          ? RdMessageBoxType.YesNoCancel
          : flags.HasFlag(MessageBoxFlags.OKCancel)
            ? RdMessageBoxType.OkCancel
            : RdMessageBoxType.Ok;
    }

    private static RdMessageBoxType ConvertType(MbButton mButton)
    {
      // Same order and fallback as the MessageBoxFlags overload, applied to MbButton.
      return mButton.HasFlag(MbButton.YesNo)
        ? RdMessageBoxType.YesNo
        : mButton.HasFlag(MbButton.YesNoCancel)
          ? RdMessageBoxType.YesNoCancel
          : mButton.HasFlag(MbButton.OKCancel)
            ? RdMessageBoxType.OkCancel
            : RdMessageBoxType.Ok;
    }
  }
}
