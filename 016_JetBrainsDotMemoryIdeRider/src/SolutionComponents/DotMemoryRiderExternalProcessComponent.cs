/*
 * Acts as the facade through which the external profiler process's RD model is created and bound
 * to the solution's DotMemoryHost model. OnModelCreated stores the model and forwards its
 * file-dialog requests and finish notifications to the IDE. It also routes host workspace imports
 * back to the process, then publishes the process lifetime that DotMemoryProfilerEntryPoint waits
 * for. AppState and ProcessLifetime are the state other components read.
 */
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.AvaloniaExternal.Backend.Common;
using JetBrains.AvaloniaExternal.Core.Startup;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;
using JetBrains.Profiler.Configurations;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
    [SolutionComponent]
    public class DotMemoryRiderExternalProcessComponent : IExternalProcessFacade<DotMemoryBackendModel>
    {
        private readonly DotMemoryHost myDmHost;
        private readonly IRdCanStartProfiling myCanStartProfiling;
        private readonly RdDispatcher myDispatcher;
        private readonly ICommonFileDialogs myFileDialogs;
        private readonly IDataController<RemoteApplicationState> myAppState;
        private readonly IDataController<Lifetime> myProcessLifetime;
        private readonly ILogger myLogger;

        /// <summary>
        /// Null until OnModelCreated runs; Model returns this field, so callers that read it
        /// earlier get null.
        /// </summary>
        private DotMemoryBackendModel myModel;
        
        public DotMemoryRiderExternalProcessComponent(
            SolutionModel solutionModel,
            IRdCanStartProfiling canStartProfiling,
            RdDispatcher dispatcher,
            ICommonFileDialogs fileDialogs,
            ILogger logger)
        {
            myDmHost = solutionModel.GetCurrentSolution().GetDotMemoryHost();
            myCanStartProfiling = canStartProfiling;
            myDispatcher = dispatcher;
            myFileDialogs = fileDialogs;
            myLogger = logger;

            // AppState starts as Initializing, and ProcessLifetime starts as terminated so readers
            // can tell that no process model exists yet.
            myAppState = DataProviders.Create(RemoteApplicationState.Initializing);
            myProcessLifetime = DataProviders.Create<Lifetime>(Lifetime.Terminated);
            myLogger.Info("DotMemoryRiderExternalProcessComponent created");
        }


        public IDataController<Lifetime> ProcessLifetime => myProcessLifetime;

        public DotMemoryBackendModel Model => myModel;
        public IDataController<RemoteApplicationState> AppState => myAppState;

        /// <summary>
        /// Builds an empty model; the lifetime and binder are not used here.
        /// </summary>
        public DotMemoryBackendModel CreateModel(Lifetime processLifetime, ProtocolBinder protocolBinder)
        {
            return new DotMemoryBackendModel();
        }

        public void OnModelCreated(Lifetime processLifetime, DotMemoryBackendModel model)
        {
            myLogger.Info("DotMemoryRiderExternalProcessComponent.OnModelCreated");
            myModel = model;
            
            // Resetting to NoCommand gives the process a known command before any session begins.
            myModel.SessionCommand.Value = DotMemoryBackendSessionCommand.NoCommand;

            // When the process ends, an unfinished host session is marked finished and profiling
            // is enabled again. This work is queued through the RD dispatcher instead of being run
            // inside the termination callback.
            processLifetime.OnTermination(() => 
            {
                myLogger.Info("Process 'JetBrains.Profilers' has been terminated. Closing profiling session if it exists.");
                myDispatcher.Queue(() =>
                {
                    myDmHost.ProfilingSession.Maybe.WhenHasValueThen(dmHost =>
                    {
                        if (dmHost.IsFinished.Value == false)
                        {
                            dmHost.IsFinished.Value = true;
                            myCanStartProfiling.CanStartProfiling.Value = true;
                        }
                    });
                });
            });
            
            // Reacts only when IsProfilingFinished becomes true. It reads ProfilingSession.Value
            // directly, so it expects a host session to exist at that point.
            myModel.IsProfilingFinished.Advise(processLifetime, isFinished => isFinished, _ =>
            {
                myLogger.Info("Memory profiling has been finished");
                myCanStartProfiling.CanStartProfiling.Value = true;
                myDmHost.ProfilingSession.Value.IsFinished.Value = true;
                myModel.SessionCommand.Value = DotMemoryBackendSessionCommand.NoCommand;
            });

            // The chosen path, or null when the dialog returns no file, is sent back with the
            // requested FileType so the process can match the reply to its request.
            myModel.OpenSingleFileDialog.Advise(processLifetime, fileDialogOpts =>
            {
                var filter = fileDialogOpts.SupportedFileExtensions.Add();
                var f = myFileDialogs.BrowseForOpenFile(fileDialogOpts.Title, filter)?.FullPath;
                myModel.ReceiveSingleFilePath.Fire(new FileDialogResult(f, fileDialogOpts.FileType));
            });
            
            // Workspace paths imported on the host side reuse the same reply signal, tagged
            // FileType.Workspace.
            myDmHost.ImportWorkspace.Advise(processLifetime, path =>
            {
                myModel.ReceiveSingleFilePath.Fire(new FileDialogResult(path, FileType.Workspace));
            });

            // Published last, after every subscription above is in place, so
            // DotMemoryProfilerEntryPoint reacts to a fully wired model.
            myProcessLifetime.Value = processLifetime;
            myLogger.Info("DotMemoryRiderExternalProcessComponent process lifetime has been set");
        }

        /// <summary>
        /// Tells the host model that the profiler application has started.
        /// </summary>
        public void OnInitialized(Lifetime lifetime)
        {
            myDmHost.AppStarted.Value = true;
        }
    }
}
