using System;
using Avalonia.Controls;
using JetBrains.AvaloniaExternal.Core;
using JetBrains.Diagnostics;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.RemoteSurface;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host.Startup
{
  internal sealed partial class WindowToProtocolBinder
  {
    /// <summary>
    /// Puts the control into its own offscreen root rendered into the given framebuffers, and binds the window's
    /// input model on the IDE protocol and its server model on the render protocol, both named after the window id.
    /// The window closes when the IDE asks, when the control's own lifetime ends, or when the binder's lifetime ends.
    /// </summary>
    private (ExternalAppInputModel inputModel, ExternalAppServerModel serverModel) BindControlInternal(
      Control control, string windowTitle, FrameBufferStorage frameBufferStorage)
    {
      var closeable = control as ICloseableControl;
      var windowId = closeable?.Id ?? Guid.NewGuid();
      var windowType = closeable?.WindowType ?? WindowType.ToolWindow;
      var windowLifetimeDef = myLifetime.CreateNested();
      var subscription = myLifetime.CreateNested();

      var inputModel = new ExternalAppInputModel();
      inputModel.BindProtocolModel(myRiderProtocol, "ExternalAppInputModel_" + windowId.ToString("N"), windowLifetimeDef.Lifetime, myLogger);
      var serverModel = new ExternalAppServerModel();
      serverModel.BindProtocolModel(myRenderProtocol, "ExternalAppServerModel_" + windowId.ToString("N"), windowLifetimeDef.Lifetime, myLogger);

      var surface = new FramebufferRemoteWindowSurface(windowId, serverModel, myServerScheduler, frameBufferStorage, windowLifetimeDef.Lifetime);
      var controlRoot = new RiderControlRoot(surface, inputModel, serverModel) { Content = control };
      controlRoot.Prepare();
      myLogger.Info($"Window '{windowTitle}' ({windowType}) bound as {windowId}");

      SubscribeOnInputEvents(inputModel, serverModel, controlRoot, surface, frameBufferStorage, windowType, windowLifetimeDef, subscription);
      subscription.Lifetime.OnTermination(() =>
        CloseWindow(controlRoot, windowType, frameBufferStorage, surface, windowLifetimeDef, subscription, true));
      (control as ILifetimedWindow)?.WindowLifetime.OnTermination(() =>
        CloseWindow(controlRoot, windowType, frameBufferStorage, surface, windowLifetimeDef, subscription, false));
      return (inputModel, serverModel);
    }
  }
}
