using System;
using JetBrains.Core;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The protocol models between the out-of-process UI host and the IDE, in the reflection form: each get-only
  /// reactive property is created, named and given its serializers when the model is constructed, so both ends
  /// that construct the same class agree on names and wire form.
  /// </summary>
  internal static class ExternalModelActivator
  {
    private static readonly ReflectionRdActivator ourActivator = new ReflectionRdActivator(new ReflectionSerializers());

    internal static void Init(object model) => ourActivator.ReflectionInit(model);
  }

  /// <summary>Windows, theme and clipboard of one UI host process, bound on the IDE frontend's protocol.</summary>
  public class WindowManagementModel : RdExtBase
  {
    public WindowManagementModel() => ExternalModelActivator.Init(this);

    public RdSignal<NewWindowMetaInfo> CreateNewWindow { get; }
    public RdProperty<ExternalAppTheme> CurrentTheme { get; }
    public RdSignal<string> CopyToClipboard { get; }
    public RdCall<Unit, string> PasteFromClipboard { get; }
  }

  /// <summary>The main tool windows the process created at startup, announced once on the backend's protocol.</summary>
  public class ExternalProcessStartupWindowsModel : RdExtBase
  {
    public ExternalProcessStartupWindowsModel() => ExternalModelActivator.Init(this);

    public RdSignal<StartupWindows[]> Widows { get; }
  }

  /// <summary>What the frontend sends to one window: client and input messages; the window's state and actions go back.</summary>
  public class ExternalAppInputModel : RdExtBase
  {
    public ExternalAppInputModel() => ExternalModelActivator.Init(this);

    public RdSignal<BaseClientMessage> ClientMessage { get; }
    public RdSignal<BaseInputMessage> InputMessage { get; }
    public RdProperty<RiderWindowState> WindowState { get; }
    public RdSignal<ActionMessage> ExecuteAction { get; }
  }

  /// <summary>What one window sends to the frontend on the render protocol: framebuffers, frames, cursors, focus.</summary>
  public class ExternalAppServerModel : RdExtBase
  {
    public ExternalAppServerModel() => ExternalModelActivator.Init(this);

    public RdSignal<BaseServerMessage> ServerMessage { get; }
    public RdSignal<Unit> FrameReceivedSignal { get; }
  }

  /// <summary>Actions that the backend runs for the UI host.</summary>
  public class ExternalActionBackendModel : RdExtBase
  {
    public ExternalActionBackendModel() => ExternalModelActivator.Init(this);
  }

  /// <summary>Title, icon and requests of one IDE window, carried as the value of the window's input model.</summary>
  public class RiderWindowState : RdReflectionBindableBase
  {
    public RiderWindowState() => ExternalModelActivator.Init(this);

    public RdProperty<string> WindowTitle { get; }
    public RdProperty<string> WindowIcon { get; }
    public RdSignal<WindowStateUserData> PutUserData { get; }
    public RdSignal<Unit> Close { get; }
    public RdSignal<Unit> FocusInIde { get; }
  }

  public enum WindowType
  {
    MAIN_TOOL_WINDOW,
    ToolWindow,
    Dialog,
    Editor
  }

  public enum ExternalAppTheme
  {
    Unit,
    Dark,
    Light,
    Classic,
    HighContrast,
    HighContrastWhite
  }

  public sealed record StartupWindows(Guid Id, string InputProtocolLink, string ServerProtocolLink);

  public sealed record InitialResolution(int Width, int Height);

  public sealed record NewWindowUserData(string Key, string Value);

  public sealed record WindowStateUserData(string Key, string Value);

  public sealed record NewWindowMetaInfo(Guid Id, string Title, string IconPath, bool Closeable, bool FocusImmediately,
    string InputModelId, string ServerModelId, WindowType WindowType, NewWindowUserData[] UserData,
    InitialResolution InitialResolution);

  /// <summary>Screen size of the window in logical pixels, the framebuffer it may fill, and the scale between them.</summary>
  public sealed record Resolution(int ScreenWidth, int ScreenHeight, int FramebufferWidth, int FramebufferHeight, double ScaleFactor);
}
