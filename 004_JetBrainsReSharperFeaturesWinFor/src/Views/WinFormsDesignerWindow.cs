/*
 * Hosts the designer surface control in a borderless tool window and holds back work until the
 * form's Load event has fired. EnqueueTask keeps actions in a list until then. OnLoaded replays
 * them through the current thread's dispatcher. BuildSurface and ReloadSurface run at once or
 * attach to Load. Focus is tracked in a shared viewable property. A mouse activation sets it to
 * true. A false value moves native focus to the root window, if one is known.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows.Forms;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Interop.WinApi;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls;
using JetBrains.Services;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views
{
  public class WinFormsDesignerWindow : Form, IPlatformDispatcherProxy
  {
    private bool myIsLoaded;
    [CanBeNull] private ILogger myLogger;
    /// <summary>
    /// Becomes null once OnLoaded runs, and EnqueueTask treats null as "already loaded".
    /// </summary>
    [CanBeNull] private List<Action> myInitialActions = new List<Action>();
    private readonly IViewableProperty<bool> myDesignerModelFocused;
    public readonly WindowsFormsDesignerSurfaceControl DesignerForm;

    public unsafe WinFormsDesignerWindow([NotNull] Lifetime lifetime, [NotNull] IServiceProvider parentProvider,
      IViewableProperty<bool> designerModelFocused, IViewableProperty<long> designerRootWindowId)
    {
      AutoScaleMode = AutoScaleMode.None;

      // Both shared values start at their unset states, and the focus handler reads 0 as "no root
      // window known".
      designerModelFocused.Value = false;
      designerRootWindowId.Value = 0;
      myDesignerModelFocused = designerModelFocused;

      // Editor should bring the focus to this window, so correct a read "Focused" state should be transferred to Rider
      designerModelFocused.Advise(lifetime, isFocused =>
      {
        // Native focus goes to the root window only when focus is reported lost and its id is
        // non-zero. Any other value, including true, focuses this form instead.
        if (!isFocused && designerRootWindowId.Value != 0)
          // Changing focus within the root window seems to be more error-prone
          // despite it (in theory) should lead to correct behavior
          User32Dll.SetFocus((void*)new IntPtr(designerRootWindowId.Value));
        else
          Focus();
      });

      DesignerForm = new WindowsFormsDesignerSurfaceControl(lifetime, parentProvider, designerModelFocused) { Dock = DockStyle.Fill };
      Controls.Add(DesignerForm);

      Load += OnLoaded;
    }

    protected override CreateParams CreateParams
    {
      get
      {
        // WS_EX_TOOLWINDOW keeps the window out of the taskbar and the Alt+Tab list.
        var createParams = base.CreateParams;
        // WS_EX_TOOLWINDOW
        createParams.ExStyle |= 0x00000080;
        return createParams;
      }
    }

    public void UpdateLogger(ILogger logger) => myLogger = logger;

    public void EnqueueTask(Action action)
    {

      // We save the task until the first activation of this form (Load event)
      if (myInitialActions != null)
      {
        myInitialActions.Add(action);
        myLogger?.Verbose("Action is saved for further execution");
      }

      else
      {
        // Runs asynchronously on the dispatcher of the calling thread, after the current message
        // has been handled.
        System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeAsync(action);
        myLogger?.Verbose("Action is queued to WinForms dispatcher");
      }
    }

    private void OnLoaded(object sender, EventArgs eventArgs)
    {
      myIsLoaded = true;

      myLogger?.Verbose("Main form is activated");

      if (myInitialActions == null)
        return;

      // The list is detached and the field set to null before the replay. Each EnqueueTask call
      // below then goes to the dispatcher instead of adding to the list being iterated, which
      // would throw.
      var lateActions = myInitialActions;
      myInitialActions = null;

      myLogger?.Verbose("Processing initial actions...");
      foreach(var action in lateActions)
        EnqueueTask(action);

      myLogger?.Verbose("Initial actions are processed");
    }

    /// <summary> <b>Called from unmanaged code</b> </summary>
    protected override void DefWndProc(ref Message m)
    {
      // A mouse activation marks the designer as focused, and the write is deferred through
      // EnqueueTask rather than made inside message handling.
      if (m.Msg == (int) WindowsMessages.WM_MOUSEACTIVATE)
        EnqueueTask(() => { myDesignerModelFocused.Value = true; });
      base.DefWndProc(ref m);
    }

    /// <summary> <b>Called from unmanaged code</b> </summary>
    public void BuildSurface([CanBeNull] CodeCompileUnit designerCompileUnit)
    {
      if (myIsLoaded)
      {
        DesignerForm.BuildSurface(designerCompileUnit);
        return;
      }

      // Load handlers fire in subscription order, so this one runs after OnLoaded. Each call made
      // before loading adds its own handler, so the calls run in the order they were made.
      Load += (sender, args) =>
      {
        DesignerForm.BuildSurface(designerCompileUnit);
      };
    }

    /// <summary> <b>Called from unmanaged code</b> </summary>
    public void ReloadSurface([NotNull] CodeCompileUnit designerCompileUnit)
    {
      if (myIsLoaded)
      {
        DesignerForm.DisplayControl(designerCompileUnit);
      }
      else
      {
        // Uses the same deferral pattern as BuildSurface, but skips InitializeSurface and needs a
        // non-null unit.
        Load += (s, a) => { DesignerForm.DisplayControl(designerCompileUnit); };
      }
    }
  }
}
