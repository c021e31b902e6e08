/*
 * Runs the WinForms designer as a protocol endpoint. It builds the Rd process model and a WinForms
 * dispatcher, and registers shared services on one DesignSurfaceManager when the environment model
 * arrives. Each entry in ActiveDesigners then gets its own window and design surface, with
 * surface-level services, keyboard bindings and change subscriptions scoped to that entry's
 * lifetime. Load results, errors and edits go back through the designer model's state and error
 * properties. FillCommonServices registers myScheduler, which InitDispatcher sets, so a non-null
 * scheduler is registered only if the dispatcher exists before environment info is delivered.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Utils;
using JetBrains.Platform.RdFramework.ExternalProcess.Util;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.InTest;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Keyboard;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Loading;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.PostProcessors;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Views.Controls;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Util;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core;

internal class WinFormsDesignerEndPoint : ProtocolEndPoint<WinFormsProcessModel, WinFormsApplication>
{
    private readonly IAssemblyLoader myAssemblyLoader;
    private readonly DesignSurfaceManager mySurfaceManager;
    /// <summary>
    /// Set by InitDispatcher and registered as the IScheduler on the surface manager in
    /// FillCommonServices.
    /// </summary>
    private WinFormsApplication myScheduler;
    /// <summary>
    /// Static and only ever set to true, by SubscribesOnTestModel when headless mode is on. Once
    /// set, every later designer in the process gets the test change service and test loader.
    /// </summary>
    private static bool ourIsInTest;
    /// <summary>
    /// A single instance shared by the state services of all designers.
    /// </summary>
    private readonly ThirdPartyControlsDetector myThirdPartyControlsDetector;

    protected override string ProtocolName { get; } = "Windows Forms External Designer";

    /// <summary>
    /// The base class receives the name of an environment variable rather than a value. Both the
    /// surface manager and the detector live for the whole endpoint, not per designer.
    /// </summary>
    public WinFormsDesignerEndPoint(IAssemblyLoader assemblyLoader) : base("WINFORMS_DESIGNER_PARENT_PROCESS_PID")
    {
      myAssemblyLoader = assemblyLoader;
      mySurfaceManager = new DesignSurfaceManager();
      myThirdPartyControlsDetector = new ThirdPartyControlsDetector();
    }

    [SuppressMessage("Performance", "HAA0101:Array allocation for params parameter", Justification = "<Pending>")]
    protected override void InitLogger(Lifetime lifetime, string path)
    {
      // Logs at TRACE level for the given lifetime.
      path.InitLogger(lifetime, LoggingLevel.TRACE);
    }

    /// <summary>
    /// Wires the model's reactive parts. Environment.View calls OnEnvironmentInfoDelivered for each
    /// delivered environment value, ActiveDesigners.View calls OnDesignerInfoDelivered per designer
    /// entry with a lifetime for that entry, and ExitProcess ends the endpoint through Terminate.
    /// </summary>
    protected override WinFormsProcessModel InitModel(Lifetime lifetime, JetBrains.Rd.Impl.Protocol protocol)
    {
      Logger.Info("Init model");

      var model            = new WinFormsProcessModel(lifetime, protocol);
      model.Environment.View(lifetime, (environmentLifetime, environmentModel) => OnEnvironmentInfoDelivered(environmentModel, model));

      model.ActiveDesigners.View<DesignerModel>(lifetime, OnDesignerInfoDelivered);
      
      Logger.Verbose("Firing 'Initialized' event");

      model.ExitProcess.Advise(lifetime, base.Terminate);

      return model;
    }

    private void OnEnvironmentInfoDelivered(WinFormsDesignerEnvironmentModel environmentModel, WinFormsProcessModel processModel)
    {
      // TypeDescriptor.AddAttributes applies process-wide, so every Image-typed property shown in
      // a property grid uses JetResourceEditor as its editor.
      TypeDescriptor.AddAttributes(typeof(Image), new EditorAttribute(typeof(JetResourceEditor), typeof(System.Drawing.Design.UITypeEditor)));
      mySurfaceManager.AddService(Logger);
      FillCommonServices(environmentModel, processModel, mySurfaceManager);
    }

    /// <summary>
    /// Builds one designer. It creates the window and surface, adds per-surface services, loads the
    /// CodeDOM tree, then subscribes to update, reload and change events. Everything advised here
    /// uses the designer's lifetime, and the window is closed when that lifetime ends.
    /// </summary>
    private void OnDesignerInfoDelivered(Lifetime lifetime, int a, DesignerModel designerModel)
    {
      var designerWindow = CreateRootForm(lifetime, designerModel.Focused, designerModel.RootWindowId);

      var designSurface  = (JetDesignSurface)designerWindow.DesignerForm.DesignSurface;

      var stateService   = new JetDesignerStateService(designerModel.DesignerState, designerModel.ThirdPartyAssemblies, myThirdPartyControlsDetector);
      designSurface.AddService(stateService);

      // Must come before the change service and loader are chosen below, because it is what sets
      // ourIsInTest.
      SubscribesOnTestModel(lifetime, designerModel, designSurface);

      // Only a true value switches the manager's active surface. Losing focus leaves it unchanged.
      designerModel.Focused.Advise(lifetime, isFocused => {
        if (isFocused)
          mySurfaceManager.ActiveDesignSurface = designSurface;
      });
      
      var exceptionService = new DesignerExceptionService(designerModel.ErrorMessage);
      designSurface.AddService(exceptionService);

      // Filled by InnerTypeResolutionService (passed in below). On a failed load it is reported
      // before the main error and then reset to null, so each such exception is reported once.
      var coreException = new ViewableProperty<ExternalException?>(null);
      designSurface.Loaded += (sender, args) => {
        // The first Exception in LoadErrors alone decides between LoadFailed and LoadedSuccessful.
        // All of them are logged below.
        var mainLoadException = designSurface.LoadErrors.OfType<Exception>().FirstOrDefault();
        stateService.StateChanged(mainLoadException != null ? ExternalDesignerState.LoadFailed : ExternalDesignerState.LoadedSuccessful);

        if (mainLoadException != null)
        {
          if (coreException.Value != null)
          {
            exceptionService.ProcessException(coreException.Value);
            coreException.Value = null;
          }
          exceptionService.ProcessException(mainLoadException);

          var loadErrors = designSurface.LoadErrors.OfType<Exception>().ToList();
          foreach (var le in loadErrors)
            Logger.Error(le);

          // Adds a popup message on top of the main error when the load errors are recognised as
          // related to VS compatibility.
          if (VsComparabilityProcessor.HasVsRelatedErrors(loadErrors))
          {
            exceptionService.ProcessException(new ExternalException(VsComparabilityProcessor.ComparabilityProblemMessage, mainLoadException.PrintToString(), ExceptionPresentation.Popup));
          } 
        }

        // Forwards toolbox selections from the model to the surface's toolbox only when that
        // service is a JetToolboxService. Adding a component fires ClearToolboxSelection back to
        // the model.
        designerModel.SelectedToolboxItem.Advise(lifetime, item => {
          if (designSurface.GetService(typeof(System.Drawing.Design.IToolboxService)) is JetToolboxService { } toolboxService)
            toolboxService.SetSelectedItem(item);
        });
        designerWindow.DesignerForm.ComponentAdded.Advise(lifetime, o => designerModel.ClearToolboxSelection.Fire());
      };

      // On an unreadable tree the state becomes LoadFailed and the method returns. None of the
      // later subscriptions are made, including the one that closes the window on termination.
      var tree = designerModel.DesignerTree.TryGetCompileUnit();
      if (tree == null)
      {
        exceptionService.ProcessException(new ExternalException("Failed to complete designer loading", "", ExceptionPresentation.None));
        stateService.StateChanged(ExternalDesignerState.LoadFailed);
        return;
      }

      try
      {
        // Uses the first namespace of the compile unit. An empty Namespaces collection throws here
        // and ends in the catch below as LoadFailed.
        var @namespace = tree.Namespaces[0].Name;
        designSurface.AddService(designerWindow.DesignerForm);
        // Stays in this state until the Loaded handler above replaces it with LoadFailed or
        // LoadedSuccessful.
        stateService.StateChanged(ExternalDesignerState.WaitsForReloadToComplete);

        var eventBindingService = new JetDefaultEventBindingService(designSurface, designerModel.ExistingHandlers, designerModel.GenerateEventHandler,
          designerModel.ShowEventHandler, Logger);
        designSurface.AddService<IEventBindingService>(eventBindingService);

        var changeTrackingService = new JetComponentChangeTrackingService(designSurface);
        designSurface.AddService(changeTrackingService);

        // The JetTypeResolutionService comes from the surface. Here it is wrapped with the
        // designer's type-to-assembly cache and coreException, and the wrapper is what this
        // surface serves as ITypeResolutionService.
        var typeResolutionService = designSurface.GetService<JetTypeResolutionService>();
        var jetTypeResolutionService = new InnerTypeResolutionService(typeResolutionService, designerModel.TypeToAssemblyCache, coreException);
        designSurface.AddService<ITypeResolutionService>(jetTypeResolutionService);

        // Keys each resource file by its culture. An unknown culture name or two files with the
        // same culture throw, which the catch turns into LoadFailed.
        var fileResources = designerModel.FileResources.ToDictionary(r => System.Globalization.CultureInfo.GetCultureInfo(r.Culture), r => new ResourceFile(r.FileText, designerModel.DesignerState));
        var resourcesService = new JetResourceService(fileResources, designerModel.DesignerState, designSurface);
        designSurface.AddService<IResourceService>(resourcesService);


        // Processors are added in order: first each code object's UserData is cleared, then type
        // references are shortened relative to the namespace read above.
        var rootUnitPostProcessor = new CodeObjectProcessor();
        rootUnitPostProcessor.AddProcessor(o => o.UserData.Clear());
        rootUnitPostProcessor.AddProcessor(o => {
          if (o is not CodeTypeReference typeReference)
            return;

          var baseType = typeReference.BaseType;
          // The namespace is stripped when the type name starts with it plus a dot. With namespace
          // "App", "App.Form1" becomes "Form1". A global:: reference keeps its full name.
          if (baseType.StartsWith(@namespace + ".") && (typeReference.Options & CodeTypeReferenceOptions.GlobalReference) == 0)
            typeReference.BaseType = typeReference.BaseType.Substring(@namespace.Length + 1);
        });
        designSurface.AddService<IJetDesignerUnitPostProcessor>(new JetDesignerCompileUnitPostProcessor(rootUnitPostProcessor));

        // Each binding names the service type that its action is run with. Editing keys go to
        // standard menu commands, and undo/redo go to JetUndoEngine, with Ctrl+Shift+Z as redo.
        var keyboardService = new JetKeyboardService(designSurface);
        designSurface.AddService<IDesignerKeyboardService>(keyboardService);
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Control | Keys.C, mcs => mcs.GlobalInvoke(System.ComponentModel.Design.StandardCommands.Copy));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Control | Keys.V, mcs => mcs.GlobalInvoke(System.ComponentModel.Design.StandardCommands.Paste));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Control | Keys.X, mcs => mcs.GlobalInvoke(System.ComponentModel.Design.StandardCommands.Cut));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Delete, mcs => mcs.GlobalInvoke(System.ComponentModel.Design.StandardCommands.Delete));
        keyboardService.AddBinding<JetUndoEngine>(Keys.Control | Keys.Z, u => u.TryUndo());
        keyboardService.AddBinding<JetUndoEngine>(Keys.Control | Keys.Shift | Keys.Z, u => u.TryRedo());
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Control | Keys.A, mcs => mcs.GlobalInvoke(System.ComponentModel.Design.StandardCommands.SelectAll));
        // Plain arrows map to the KeyMove commands and Shift+arrows to the KeyNudge commands.
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Left, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyMoveLeft));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Up, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyMoveUp));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Right, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyMoveRight));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Down, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyMoveDown));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Shift | Keys.Left, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyNudgeLeft));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Shift | Keys.Up, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyNudgeUp));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Shift | Keys.Right, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyNudgeRight));
        keyboardService.AddBinding<System.ComponentModel.Design.IMenuCommandService>(Keys.Shift | Keys.Down, mcs => mcs.GlobalInvoke(System.Windows.Forms.Design.MenuCommands.KeyNudgeDown));

        var windowIdService = new JetWindowIdService(designerModel.ProcessWindowId);
        designSurface.AddService(windowIdService);

        var menuCommandService = new JetMenuCommandService(designSurface);
        designSurface.AddService<IMenuCommandService>(menuCommandService);

        // The test and production variants are chosen by the static flag, so headless mode affects
        // both the change service and the loader.
        JetDesignerChangeService changeService = ourIsInTest ? new TestDesignerChangeService(designSurface) : new JetDesignerChangeService(designSurface);
        designSurface.AddService<IDesignerChangeService>(changeService);

        var loader = ourIsInTest ? new TestJetDesignerLoader(designSurface, designerModel.UpdateDesignerInfo) : new JetDesignerLoader(designSurface, designerModel.UpdateDesignerInfo);
        designSurface.AddService(loader);

        // While the surface is shown and built, the current domain can resolve assemblies known to
        // the type resolution service's loader. The scope ends as soon as the build returns.
        using (CurrentDomainAssemblyResolver.WithKnownAssemblies(typeResolutionService.Loader))
        {
          designerWindow.Show();
          designerWindow.BuildSurface(tree);
        }
      }
      catch (Exception e)
      {
        // Any exception during service setup or building is reported and ends in LoadFailed. The
        // subscriptions below are still made.
        exceptionService.ProcessException(e);

        stateService.StateChanged(ExternalDesignerState.LoadFailed);
      }

      // A true request runs ForceFlush, while false runs the ordinary Flush.
      designerModel.RequestUpdate.Advise(lifetime, forceUpdate => {
        if (forceUpdate)
        {
          designerWindow.DesignerForm.ForceFlush();
          return;
        }

        designerWindow.DesignerForm.Flush();
      });

      designerModel.ReloadSurface.Advise(lifetime, bytes => {
        // Bytes that do not yield a compile unit are ignored, and the current surface stays as it
        // is.
        if (bytes.TryGetCompileUnit() is { } unit)
          designerWindow.ReloadSurface(unit);
      });

      // NotNull makes a missing IComponentChangeService fail here rather than later. Add, rename,
      // change and remove events each mark the designer as edited.
      var componentChangeService = designSurface.GetService<IComponentChangeService>().NotNull();
      componentChangeService.ComponentAdded += (sender, args) => {
        designerModel.DesignerState.Value = ExternalDesignerState.DesignerEdited;
      };
      componentChangeService.ComponentRename += (sender, args) => {
        designerModel.DesignerState.Value = ExternalDesignerState.DesignerEdited;
      };
      componentChangeService.ComponentChanged += (sender, args) => {
        // Skipped only when the change is on a JetPropertyGrid and both old and new values are
        // null. For example, a JetPropertyGrid change with OldValue null and NewValue 5 still
        // marks the designer edited.
        if (args.NewValue != null || args.OldValue != null || args.Component.GetType() != typeof(JetPropertyGrid))
          designerModel.DesignerState.Value = ExternalDesignerState.DesignerEdited;
      };
      componentChangeService.ComponentRemoved += (sender, args) => {
        designerModel.DesignerState.Value = ExternalDesignerState.DesignerEdited;
      };

      lifetime.OnTermination(() => { designerWindow.Close(); });
    }

    /// <summary>
    /// Registers services shared by all surfaces. JetTypeResolutionService is built from the
    /// assembly paths and output directories and registered first, because the project resource
    /// service is created inside its resolver scope and type discovery wraps it.
    /// </summary>
    private void FillCommonServices(WinFormsDesignerEnvironmentModel environmentModel, WinFormsProcessModel processModel, DesignSurfaceManager surfaceManager)
    {
      surfaceManager.AddService<IScheduler>(myScheduler);
      surfaceManager.AddService(mySurfaceManager);

      var typeResolutionService = new JetTypeResolutionService(environmentModel.AssembliesPaths.Select(file => file.ToFileSystemPath()).ToList(),
        environmentModel.OutputDirectories.Select(file => file.ToFileSystemPath()).ToList(), processModel.ReferenceAssembly, environmentModel.DesignerMode,
        myAssemblyLoader, Logger);
      surfaceManager.AddService(typeResolutionService);

      using (CurrentDomainAssemblyResolver.WithKnownAssemblies(typeResolutionService.Loader))
      {
        var projectResourceService = new JetProjectResourceService(environmentModel.ProjectResources, environmentModel.ProjectFolderPath.Path,
          processModel.AddProjectResourceItem);
        surfaceManager.AddService(projectResourceService);
      }

      var toolboxService = new JetToolboxService(surfaceManager);
      surfaceManager.AddService<System.Drawing.Design.IToolboxService>(toolboxService);

      var typeDiscoveryService = new JetTypeDiscoveryService(typeResolutionService);
      surfaceManager.AddService<ITypeDiscoveryService>(typeDiscoveryService);
    }

    private static void SubscribesOnTestModel(Lifetime lifetime, DesignerModel designerModel, JetDesignSurface designSurface)
    {
      // Runs only when WINFORMS_DESIGNER_HEADLESS_MODE is set to a non-empty value. Otherwise
      // nothing is registered and ourIsInTest is left as it is.
      if (Environment.GetEnvironmentVariable("WINFORMS_DESIGNER_HEADLESS_MODE").IsNullOrEmpty())
        return;

      ourIsInTest = true;
      var testWinFormsDesignModel = designerModel.GetTestWinFormsDesignModel();
      // Connects the test model's force-generate, force-add and global-resource signals to this
      // surface, and reports their errors through the designer's ErrorMessage.
      TestEventsHandler.RegisterGeneratorHandler(lifetime, testWinFormsDesignModel.ForceGenerateEventHandler, designSurface, designerModel.ErrorMessage);
      TestEventsHandler.RegisterAddItemHandler(lifetime, testWinFormsDesignModel.ForceAddElementToSurface, designSurface, designerModel.ErrorMessage,
        designerModel.RequestUpdate);
      TestEventsHandler.RegisterGlobalResourceHandler(lifetime, designSurface, testWinFormsDesignModel.ForceGenerateGlobalResource, designerModel.ErrorMessage);
    }

    protected override void Run(Lifetime lifetime, WinFormsApplication dispatcher)
    {
      // Hands control to the WinForms application dispatcher.
      dispatcher.Run();
    }

    protected override void OnDispatcherStarted(Lifetime lifetime, WinFormsProcessModel protocolModel)
    {
      Logger.Verbose("Firing 'Initialized' event");
      // Tells the other side, through ProcessInitialized, that the dispatcher has started.
      protocolModel.ProcessInitialized.Fire();
    }

    protected override WinFormsApplication InitDispatcher(Lifetime lifetime, ILogger logger)
    {
      // The same instance is kept in myScheduler so FillCommonServices can register it as the
      // IScheduler.
      myScheduler = new WinFormsApplication();
      return myScheduler;
    }

    /// <summary>
    /// With WINFORMS_DESIGNER_UNEMBEDDING_MODE set to a non-empty value, the window is a visible
    /// 1000x800 taskbar window. Otherwise it has zero size, is placed at (-2000, -2000) with manual
    /// start position, and stays out of the taskbar.
    /// </summary>
    private WinFormsDesignerWindow CreateRootForm(Lifetime lifetime, IViewableProperty<bool> designerModelFocused, IViewableProperty<long> designerModelRootWindowId)
    {
      if (!Environment.GetEnvironmentVariable("WINFORMS_DESIGNER_UNEMBEDDING_MODE").IsNullOrEmpty())
        return new WinFormsDesignerWindow(lifetime, mySurfaceManager, designerModelFocused, designerModelRootWindowId) {Text = "WinFormsDesigner", Height = 800, Width = 1000, ShowInTaskbar = true};

      return new WinFormsDesignerWindow(lifetime, mySurfaceManager, designerModelFocused, designerModelRootWindowId)
      {
        Text  = "WinFormsDesigner", Height = 0, Width = 0, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, 
        Location = new System.Drawing.Point(-2000, -2000),
        DesktopLocation = new System.Drawing.Point(-2000, -2000)
      };
    }
}
