using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Serialization;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.PostProcessors;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util.Extension;
using Microsoft.DotNet.DesignTools.Designers.Actions;
using Microsoft.DotNet.DesignTools.Services;

using DesignerActionService = Microsoft.DotNet.DesignTools.Designers.Actions.DesignerActionService;
using DesignerActionUIService = Microsoft.DotNet.DesignTools.Designers.Actions.DesignerActionUIService;
using BehaviorService = Microsoft.DotNet.DesignTools.Designers.Behaviors.BehaviorService;
using IUIService = Microsoft.DotNet.DesignTools.Services.IUIService;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface
{
  public class JetDesignerLoader : CodeDomDesignerLoader
  {
    private readonly JetDesignSurface mySurface;
    private readonly ISignal<DesignerStructureUpdate> myDesignerUpdate;

    private readonly CodeDomLocalizationProvider? myLocalizationProvider;
    private readonly IServiceContainer myServiceContainer;

    private readonly JetResourceService? myResourceService;
    private readonly JetDesignerStateService myStateService;
    private readonly JetComponentChangeTrackingService myComponentChangeTrackingService;
    
    private readonly IDesignerChangeService? myDesignerChangeService;
    
    private JetUndoEngine? myUndoEngine;

    public JetDesignerLoader(
      JetDesignSurface surface, ISignal<DesignerStructureUpdate> designerUpdate
    )
    {
      mySurface = surface;
      myDesignerUpdate = designerUpdate;

      myServiceContainer = surface.Container;
      // Mono's System.Design has no CodeDomLocalizationProvider (it throws); forms are then designed without localization.
      try { myLocalizationProvider = new CodeDomLocalizationProvider(myServiceContainer, CodeDomLocalizationModel.PropertyReflection); }
      catch (NotImplementedException) { }
      // The base CodeDom loader uses this property to resolve types while it deserializes the
      // unit.
      TypeResolutionService = mySurface.GetService<ITypeResolutionService>();
      myResourceService = mySurface.GetService<IResourceService>() as JetResourceService;
      myStateService = mySurface.GetService<JetDesignerStateService>();
      myDesignerChangeService = mySurface.GetService<JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.IDesignerChangeService>();
      myComponentChangeTrackingService = mySurface.GetService<JetComponentChangeTrackingService>();
    }

    public bool InitiallyLoaded { get; private set; }

    protected bool Reloading { get; set; } = false;

    public void Load(CodeCompileUnit designerCompileUnit)
    {
      // The unit has to be stored before BeginLoad, because loading reads it back through Parse.
      DesignerCompileUnit = designerCompileUnit;
      mySurface.BeginLoad(this);

      // The DesignTools behavior service receives a delegate rather than an instance, so the
      // WinForms behavior service is looked up only when the delegate runs.
      System.Windows.Forms.Design.Behavior.BehaviorService? ClosureBehaviorServiceRetrieval() => mySurface.TryGetService<System.Windows.Forms.Design.Behavior.BehaviorService>();
      myServiceContainer.AddService(typeof(BehaviorService),
        new BehaviorService(ClosureBehaviorServiceRetrieval));

      var designerActionUiService = mySurface.TryGetService<System.ComponentModel.Design.DesignerActionUIService>();
      myServiceContainer.AddService(typeof(DesignerActionUIService),
        new DesignerActionUIService(designerActionUiService));
    }


    /// <summary>
    /// This overload loads from a root component type through the surface, so no code unit from
    /// this loader is involved.
    /// </summary>
    public void Load(Type type)
    {
      mySurface.BeginLoad(type);
    }

    public void Reload(CodeCompileUnit newDesignerCompileUnit)
    {
      // Force current surface to be active.
      // Otherwise Reload wouldn't work due side effects in DesignSurfaceManager.
      mySurface.GetService<DesignSurfaceManager>().ActiveDesignSurface = mySurface;

      // Reloading stays true until OnEndLoad, so any Flush during the reload takes the early path
      // and writes nothing. NoFlush keeps the current designer state from being serialized before
      // it is replaced.
      Reloading = true;
      DesignerCompileUnit = newDesignerCompileUnit;
      Reload(ReloadOptions.NoFlush);
    }

    private CodeCompileUnit? DesignerCompileUnit { get; set; }

    protected override CodeDomProvider? CodeDomProvider { get; }

    protected override ITypeResolutionService? TypeResolutionService { get; }

    protected override void Initialize()
    {
      // The providers must be registered before base.Initialize, so that the base loader's own
      // setup already serializes through them.
      // Mono's base loader registers the serialization manager in base.Initialize, .NET's before it.
      var initializedFirst = myServiceContainer.GetService<IDesignerSerializationManager>() == null;
      if (initializedFirst)
        base.Initialize();
      // NotNull throws if neither path produced a serialization manager.
      var serializationManager = myServiceContainer.GetService<IDesignerSerializationManager>().NotNull("IDesignerSerializationManager != null");
      serializationManager.AddSerializationProvider(new JetSerializationProvider(myServiceContainer));
      if (myLocalizationProvider != null)
        serializationManager.AddSerializationProvider(myLocalizationProvider);


      if (!initializedFirst)
        base.Initialize();
      mySurface.AddService<JetUndoEngine>(new JetUndoEngine(mySurface));


      // OnBeginLoad and OnEndLoad dereference this field, so Initialize must have run before any
      // load begins.
      myUndoEngine = mySurface.GetService<JetUndoEngine>();

      var componentSerializationService = new JetCodeDomComponentSerializationService(myServiceContainer);
      // ServiceContainer.AddService throws when the type is already registered, so any existing
      // serialization service is removed first.
      myServiceContainer.RemoveService(typeof(ComponentSerializationService));
      myServiceContainer.AddService(typeof(ComponentSerializationService), componentSerializationService);

      myServiceContainer.AddService(typeof(INotificationService), new EmptyNotificationService(myServiceContainer));

      myServiceContainer.AddService(typeof(DesignerActionService), new DesignerActionService(myServiceContainer));

      myServiceContainer.AddService(typeof(IUIService), new BypassUIService(myServiceContainer));

      // Only constructing the commands object with the surface is needed here; the instance is
      // discarded.
      var _ = new JetDesignerCommands(mySurface);


      var extenderProviderService = mySurface.TryGetService<IExtenderProviderService>();
      // If the surface has no extender provider service, the Name extender is skipped.
      extenderProviderService?.AddExtenderProvider(new JetNameExtenderProvider());
    }

    protected override void OnBeginLoad()
    {
      // Undo and redo are turned off for the whole load and turned back on in OnEndLoad.
      myUndoEngine!.EnableUndoRedo = false;
      base.OnBeginLoad();
    }

    protected override CodeCompileUnit? Parse()
    {
      return DesignerCompileUnit;
    }

    protected override void Write(CodeCompileUnit unit)
    {
      // base.Flush serializes the designer and passes the resulting unit here; Flush then reads it
      // from the same field.
      DesignerCompileUnit = unit;
    }

    public void ForceFlush()
    {
      // Setting Modified makes Flush skip its early return, so the designer is serialized even
      // when nothing changed.
      Modified = true;
      Flush();
    }

    protected override void OnEndLoad(bool successful, ICollection? errors)
    {
      // This is set even when the load failed, and undo is turned back on in both cases; only a
      // successful load reports the idle state.
      InitiallyLoaded = true;

      myUndoEngine!.EnableUndoRedo = true;

      if (successful)
      {
        myStateService.StateChanged(ExternalDesignerState.IDLE);
      }

      if (Reloading)
      {
        Reloading = false;
      }

      base.OnEndLoad(successful, errors);
    }


    public override void Flush()
    {
      // With nothing to write, or during a reload, listeners still get an idle state and a null
      // update, which means the structure did not change.
      if (!Modified || Reloading)
      {
        myStateService.StateChanged(ExternalDesignerState.IDLE);
        myDesignerUpdate.Fire(null);
        return;
      }

      base.Flush();

      var postProcessor = mySurface.GetService<IJetDesignerUnitPostProcessor>();
      // The post-processed unit becomes a pair whose two parts are sent as the first two arguments
      // of the structure update.
      var result = CodeDomExtensions.ToTransferableInfo(postProcessor.Process(DesignerCompileUnit));

      var resources = myResourceService.Flush();

      myStateService.StateChanged(ExternalDesignerState.IDLE);

      // DumpChangedElements runs only when an update is actually built. It clears the tracked
      // names, so changes keep accumulating until a flush sends them.
      var designerStructureUpdate = myDesignerChangeService!.DesignerStateChanged
        ? new DesignerStructureUpdate(result.Item1, result.Item2, resources?.ToArray(), myComponentChangeTrackingService.DumpChangedElements())
        : null;

      myDesignerUpdate.Fire(designerStructureUpdate);
    }
  }
}
