/*
 * Top-level control root for a remotely hosted window that keeps Avalonia focus in step with the
 * remote side. It remembers the last control focused inside it through a weak reference, restores
 * that focus when the remote side gains focus, and saves then clears it when focus is lost. Focus
 * changes it makes itself are not echoed back, while other focus gains send a
 * WindowRootGotFocusMessage to the server. It also starts and stops rendering on show and hide,
 * and forwards actions to the input model.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Avalonia.VisualTree;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.Controls.Common;
using JetBrains.UI.Avalonia.Controls.Lists;
using JetBrains.UI.Avalonia.Controls.Lists.ItemsHost;
using JetBrains.UI.Avalonia.Utils;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface;

public sealed class RiderControlRoot : ApplicationEmbeddableControlRoot
{
  /// <summary>
  /// One shared message instance is fired for every focus gain.
  /// </summary>
  private static readonly WindowRootGotFocusMessage _windowRootGotFocusMessage = new WindowRootGotFocusMessage();
  private readonly ExternalAppInputModel myInputModel;
  private readonly ExternalAppServerModel myServerModel;
  private bool myBypassFocusEvent;
  /// <summary>
  /// Held weakly so a remembered control does not stay alive after it leaves the tree.
  /// </summary>
  private WeakReference<IInputElement>? myLastFocusedElement;
  private bool myIsShown;
  private readonly IDisposable mySubscription;

  public RiderControlRoot(
    [NotNull] ITopLevelImpl impl,
    [NotNull] ExternalAppInputModel inputModel,
    [NotNull] ExternalAppServerModel serverModel) : base(impl)
  {
    myInputModel = inputModel ?? throw new ArgumentNullException(nameof(inputModel));
    myServerModel = serverModel ?? throw new ArgumentNullException(nameof(serverModel));
    PropertyChanged += OnPropertyChanged;

    // Only deferred focus events from controls whose visual root is this root are recorded, and
    // such events are marked handled.
    mySubscription = Events.DeferredFocusEvent.AddClassHandler<Control>((control, args) =>
    {
      if (control?.GetVisualRoot() != this) return;
      myLastFocusedElement = new WeakReference<IInputElement>(control);
      args.Handled = true;
    }, RoutingStrategies.Bubble | RoutingStrategies.Direct);
  }

  protected override void OnClosed(EventArgs e)
  {
    base.OnClosed(e);
    IsVisible = false;
    // The class-handler subscription lives until the root closes.
    mySubscription?.Dispose();
  }

  private void OnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
  {
    if (e.Property.Name == "IsFocused" || e.Property.Name == "IsKeyboardFocusWithin")
    {
      // Ignore focused = false and focus changes made on behalf of the remote side
      var newValue = e.NewValue;
      // Fires when the new value is true or not a bool, unless GainControlFocus has raised the
      // bypass flag, and only while the server model is bound.
      if ((newValue is not bool || (bool)newValue) && !myBypassFocusEvent)
      {
        if (myServerModel.IsBound)
        {
          myServerModel.ServerMessage.Fire(_windowRootGotFocusMessage);
        }
      }
    }
  }

  public void GainControlFocus()
  {
    // The flag stays raised around the programmatic focus so OnPropertyChanged does not report it
    // to the server.
    myBypassFocusEvent = true;
    if (FocusUtils.GetFocusScope() != this) Focus(NavigationMethod.Unspecified);
    if (myLastFocusedElement != null && myLastFocusedElement.TryGetTarget(out var element)) FocusOnElement(element);
    myBypassFocusEvent = false;
  }

  private void FocusOnElement(IInputElement? element)
  {
    if (element is not ListView lv)
    {
      element?.Focus(NavigationMethod.Pointer);
      return;
    }

    // For a ListView, focus goes to the realized container at SelectedIndex after the last
    // selected item is scrolled into view so that container exists; with no selection the list
    // itself is focused, and without a SelectingItemsRepeater nothing is focused.
    var lastSelected = lv.SelectedItems.Last();
    if (lastSelected is null)
    {
      element?.Focus(NavigationMethod.Pointer);
      return;
    }

    var repeater = lv.FindDescendantOfType<SelectingItemsRepeater>();
    if (repeater is null) return;

    lv.ScrollIntoView(lastSelected);
    var el = repeater.GetElementAt(lv.SelectedIndex);
    el?.Focus(NavigationMethod.Pointer);
  }

  public void LostControlFocus()
  {
    var focusManager = AvaloniaLocator.Current.GetService<IFocusManager>() as FocusManager;
    var focusedRoot = (focusManager?.GetFocusedElement() as Visual)?.GetVisualRoot();
    // Acts only when the focused element belongs to this root: that element is remembered for
    // GainControlFocus and focus is cleared.
    if (focusedRoot == this)
    {
      myLastFocusedElement = new WeakReference<IInputElement>(AvaloniaLocator.Current.GetService<IFocusManager>()
        ?.GetFocusedElement());
      focusManager?.Focus(null);
    }
  }

  public void WindowShown()
  {
    // The flag turns repeated show or hide calls into no-ops, so rendering starts and stops once
    // per transition.
    if (myIsShown) return;
    myIsShown = true;
    StartRendering();
    (Content as ILifetimedWindow)?.WindowShown();
  }

  public void WindowHidden()
  {
    if (!myIsShown) return;
    myIsShown = false;
    StopRendering();
    (Content as ILifetimedWindow)?.WindowHidden();
  }

  public void InvokeRemoteAction(ActionMessage msg)
  {
    myInputModel.ExecuteAction.Fire(msg);
  }

  public string DebugData()
  {
    // Text summary of whether content exists, its type and whether each model is bound.
    return $"Content available: {Content != null}\r\nContentType: {Content?.GetType()}\r\nInput model is bound: {myInputModel.IsBound}\r\nServer model is bound: {myServerModel.IsBound}";
  }
}
