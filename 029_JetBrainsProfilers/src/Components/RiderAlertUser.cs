/*
 * Shows user alerts by sending an RdMessageBoxModel request through the MessageBoxModel's
 * MessageBox call and mapping the reply to a DialogBoxCommandId. Alert blocks on a synchronous
 * call. AlertAsync starts the call under the stored lifetime, moves its outcome into a
 * TaskCompletionSource, and reports to an optional callback from one of two continuations. Two
 * ConvertType overloads reduce MessageBoxFlags or MbButton bit sets to one of four
 * RdMessageBoxType values.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.ViewModel.ModalWindows;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Profilers.Components;

public class RiderAlertUser: IAlertUser
{
  /// <summary>
  /// Both limits are TimeSpan.MaxValue, so a synchronous alert waits for as long as the message box
  /// stays open.
  /// </summary>
  private readonly RpcTimeouts myEndlessTimeout = new(TimeSpan.MaxValue, TimeSpan.MaxValue);

  /// <summary>
  /// These are protected because RiderDialog reads the model, logger and lifetime through them for
  /// its own requests.
  /// </summary>
  protected readonly MessageBoxModel myModel;
  protected readonly ILogger myLogger;
  protected readonly Lifetime myLifetime;
  
  public RiderAlertUser(MessageBoxModel model, Lifetime lifetime)
  {
    myModel = model;
    myLogger = Logger.GetLogger<RiderAlertUser>();
    myLifetime = lifetime;
  }
  
  public DialogBoxCommandId Alert(string message, MessageBoxFlags flags)
  {
    var rdMessageBoxType = ConvertType(flags);
    // The caption is empty and the icon is fixed at Information for every alert.
    var request = new RdMessageBoxModel(message, string.Empty, rdMessageBoxType, RdMessageBoxIconType.Information);
            
    var response = myModel.MessageBox.Sync(request, myEndlessTimeout);
    return ConvertResponse(response);
  }

  public void AlertAsync(string message, MbButton buttons, MbIcon icon, Action<DialogBoxCommandId>? resultCallback = null)
  {
    var rdMessageBoxType = ConvertType(buttons);
    var tcs = new TaskCompletionSource<RdMessageBoxResponse>();
    var request = new RdMessageBoxModel(message, string.Empty, rdMessageBoxType, RdMessageBoxIconType.Information);
    myModel.MessageBox.Start(myLifetime, request).Result.Advise(myLifetime, taskRes =>
    {
      // The switch has no default, so a status outside these three leaves tcs incomplete and
      // neither continuation runs.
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
    
    // On success the converted answer is passed to the callback on a thread-pool task, so
    // the callback never runs on the continuation thread.
    tcs.Task.ContinueWith((task, _) =>
      {
        if (resultCallback != null)
        {
          var commandId = ConvertResponse(task.Result);
          Task.Run(() => resultCallback(commandId));
        }
      },
      null,
      CancellationToken.None, 
      TaskContinuationOptions.OnlyOnRanToCompletion,
      TaskScheduler.Current);
    // Runs when tcs faults or is cancelled. A fault logs its exception, while a cancellation logs
    // a bare message. In both cases the callback receives Cancel on a thread-pool task. When no
    // callback was given, nothing is logged.
    tcs.Task.ContinueWith((task, _) =>
        {
          if (resultCallback != null)
          {
            if (task.IsFaulted)
            {
              myLogger.Error(task.Exception, "Rider dialog request has been failed");
            }
            else
            {
              myLogger.Error("Rider dialog request has been failed");
            }
            
            Task.Run(() => resultCallback(DialogBoxCommandId.Cancel));
          }
        }, 
        null,
        CancellationToken.None, 
        TaskContinuationOptions.NotOnRanToCompletion,
        TaskScheduler.Current);
  }
  
  /// <summary>
  /// Maps the four known responses one to one; any other value falls through to the
  /// NotSupportedException.
  /// </summary>
  private static DialogBoxCommandId ConvertResponse(RdMessageBoxResponse response)
  {
    switch (response)
    {
      case RdMessageBoxResponse.Yes: return DialogBoxCommandId.Yes;
      case RdMessageBoxResponse.No: return DialogBoxCommandId.No;
      case RdMessageBoxResponse.Cancel: return DialogBoxCommandId.Cancel;
      case RdMessageBoxResponse.Ok: return DialogBoxCommandId.OK;
    }
    // ReSharper disable once HeuristicUnreachableCode
    throw new NotSupportedException($"Rider dialog response '{response}' is not supported");
  }
  
  /// <summary>
  /// The checks run from YesNoCancel down to OkCancel and the first match wins, with Ok as the
  /// fallback. HasFlag needs every bit of the tested value, so a set holding the YesNo and OkCancel
  /// bits maps to YesNo unless it also has all YesNoCancel bits.
  /// </summary>
  private static RdMessageBoxType ConvertType(MessageBoxFlags flags)
  {
    if (flags.HasFlag(MessageBoxFlags.YesNoCancel))
    {
      return RdMessageBoxType.YesNoCancel;
    }

    if (flags.HasFlag(MessageBoxFlags.YesNo))
    {
      return RdMessageBoxType.YesNo;
    }

    if (flags.HasFlag(MessageBoxFlags.OkCancel))
    {
      return RdMessageBoxType.OkCancel;
    }
            
    return RdMessageBoxType.Ok;
  }
  
  /// <summary>
  /// Uses the same order and Ok fallback for MbButton values.
  /// </summary>
  private static RdMessageBoxType ConvertType(MbButton mButton)
  {
    if (mButton.HasFlag(MbButton.YES_NO_CANCEL))
    {
      return RdMessageBoxType.YesNoCancel;
    }

    if (mButton.HasFlag(MbButton.YES_NO))
    {
      return RdMessageBoxType.YesNo;
    }

    if (mButton.HasFlag(MbButton.OK_CANCEL))
    {
      return RdMessageBoxType.OkCancel;
    }

    return RdMessageBoxType.Ok;
  }
}
