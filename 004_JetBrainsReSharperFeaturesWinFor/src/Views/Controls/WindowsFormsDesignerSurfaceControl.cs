/*
 * Hosts a JetDesignSurface next to a JetPropertyGrid in a split container. The surface's selection
 * changes are pushed to the grid. Component-added notifications are re-raised through the
 * ComponentAdded signal. Key presses in the surface view go to the designer keyboard service.
 * DisplayControl starts loading through JetDesignerLoader. When the surface raises Loaded, the
 * view is docked into the designer panel and focused, or a label listing the load errors takes its
 * place.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Keyboard;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls
{
  public class WindowsFormsDesignerSurfaceControl : DesignerUserControl
  {
    /// <summary>
    /// Bounds the one-time subscription to the designer's loaded state in DisplayControl.
    /// </summary>
    private readonly Lifetime myLifetime;
    /// <summary>
    /// Set to true whenever SetFocus runs on a view that is a Control.
    /// </summary>
    private readonly IViewableProperty<bool> myDesignerModelFocused;
    private IContainer components = null;
    private Panel designerPanel;
    internal JetPropertyGrid jetPropertyGrid;
    private SplitContainer splitContainer;
    [NotNull] private readonly JetDesignSurface mySurface;
    public Signal<object> ComponentAdded { get; } = new Signal<object>();


    public WindowsFormsDesignerSurfaceControl(Lifetime lifetime, [NotNull] IServiceProvider parentProvider,
      IViewableProperty<bool> designerModelFocused)
    {
      myLifetime = lifetime;
      myDesignerModelFocused = designerModelFocused;
      mySurface = new JetDesignSurface(parentProvider);
      // Child controls must exist before the handlers below run, because they use jetPropertyGrid
      // and designerPanel.
      InitializeComponent();
      mySurface.Loaded += OnSurfaceIsLoaded;
      var myDesignerHost = mySurface.GetService<IDesignerHost>().NotNull("ServiceProviderExtensions.GetService<IDesignerHost>(mySurface)");
      var selectionService = myDesignerHost.GetService<ISelectionService>().NotNull("myDesignerHost.GetService<ISelectionService>() != null");
      // On every selection change the grid receives the whole selection service, not the selected
      // objects.
      selectionService.SelectionChanged += (_,__) => jetPropertyGrid.SetSelectedObject(selectionService);
      mySurface.ActivateSnapLines();
      // The signal carries the ComponentEventArgs, not the component itself.
      mySurface.GetService<IComponentChangeService>().NotNull("changeService != null").ComponentAdded +=
        (sender, args) => ComponentAdded.Fire(args);


      jetPropertyGrid.RootServiceProvider = mySurface;
    }

    public DesignSurface DesignSurface => mySurface;

    protected override void InitializeSurface()
    {
      mySurface.ActivateSnapLines();
    }

    public override void DisplayControl(CodeCompileUnit designerCompileUnit)
    {
      // Updates the window id once, when the load state is next reported. It uses the parent's
      // handle, so Parent must be set by then.
      mySurface.GetService<JetDesignerStateService>().IsLoaded.AdviseOnce(myLifetime, isLoaded =>
      {
        mySurface.GetService<JetWindowIdService>().UpdateWindowId(Parent.Handle.ToString());
      });
      var loader = mySurface.GetService<JetDesignerLoader>();
      // The first call loads, and later calls reload. A call made while the first load is still
      // running is ignored.
      if (!loader.InitiallyLoaded)
      {
        if (loader.Loading) return;
        loader.Load(designerCompileUnit);
      }
      else loader.Reload(designerCompileUnit);
    }

    public override void DisplayControl(Type rootComponentType)
    {
      mySurface.GetService<JetDesignerLoader>().Load(rootComponentType);
    }

    /// <summary>
    /// Expects the view's first child to be a control whose type name is OverlayControl, and
    /// focuses that control's first child. Any exception, such as an empty Controls collection, is
    /// discarded.
    /// </summary>
    void SetFocus()
    {
      if (!(mySurface.View is Control viewControl) ) return;
      try
      {
        // The flag is set before the overlay checks, so it stays true even when focus is not
        // moved.
        myDesignerModelFocused.Value = true;

        var bhvControl = viewControl.Controls[0];
        if (bhvControl.GetType().Name != "OverlayControl") return;
        bhvControl.Controls[0].Focus();
      }
      catch (Exception)
      {
      }
    }

    void OnSurfaceIsLoaded(object sender, LoadedEventArgs e)
    {
      // When loading reported errors, their text fills the panel as a label and the surface view
      // is never shown.
      if (mySurface.LoadErrors.Count > 0)
      {
        Control control;
        control = new Label {Text = mySurface.LoadErrors.PrintToString(), Dock = DockStyle.Fill, Parent = designerPanel};
        control.Parent = designerPanel;
      }
      else
      {
        if (!(mySurface.View is Control surfaceView)) return;
        surfaceView.Dock = DockStyle.Fill;
        designerPanel.Padding = new Padding(5);
        surfaceView.Parent = designerPanel;
        // Keys are captured in PreviewKeyDown so the keyboard service can see them.
        surfaceView.PreviewKeyDown += SurfaceViewOnPreviewKeyDown;
        SetFocus();
      }
    }

    void SurfaceViewOnPreviewKeyDown(object sender, PreviewKeyDownEventArgs args)
    {
      HandleKey(args.KeyData);
    }

    void HandleKey(Keys argsKeyData)
    {
      mySurface.GetService<IDesignerKeyboardService>().HandleKey(argsKeyData);
    }

    /// <summary>
    /// Flush goes through the surface itself, while ForceFlush calls the loader's own ForceFlush
    /// directly.
    /// </summary>
    public void Flush()
    {
      mySurface.Flush();
    }
    public void ForceFlush()
    {
      mySurface.GetService<JetDesignerLoader>().ForceFlush();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.jetPropertyGrid = new JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls.JetPropertyGrid();
      this.designerPanel = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer
      // 
      this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer.Location = new System.Drawing.Point(0, 0);
      this.splitContainer.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.splitContainer.Name = "splitContainer";
      // 
      // splitContainer.Panel1
      // 
      this.splitContainer.Panel1.Controls.Add(this.jetPropertyGrid);
      // 
      // splitContainer.Panel2
      // 
      this.splitContainer.Panel2.Controls.Add(this.designerPanel);
      this.splitContainer.Size = new System.Drawing.Size(1664, 1059);
      this.splitContainer.SplitterDistance = 400;
      this.splitContainer.TabIndex = 0;
      // 
      // jetPropertyGrid
      // 
      this.jetPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.jetPropertyGrid.Location = new System.Drawing.Point(0, 0);
      this.jetPropertyGrid.Margin = new System.Windows.Forms.Padding(6);
      this.jetPropertyGrid.Name = "jetPropertyGrid";
      this.jetPropertyGrid.Size = new System.Drawing.Size(400, 1059);
      this.jetPropertyGrid.TabIndex = 1;
      // 
      // designerPanel
      // 
      this.designerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.designerPanel.Location = new System.Drawing.Point(0, 0);
      this.designerPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.designerPanel.Name = "designerPanel";
      this.designerPanel.Size = new System.Drawing.Size(1329, 1059);
      this.designerPanel.TabIndex = 0;
      // 
      // WindowsFormsDesignerSurfaceControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.splitContainer);
      this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
      this.Name = "WindowsFormsDesignerSurfaceControl";
      this.Size = new System.Drawing.Size(1664, 1059);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.ResumeLayout(false);

    }


    #endregion
  }




}
