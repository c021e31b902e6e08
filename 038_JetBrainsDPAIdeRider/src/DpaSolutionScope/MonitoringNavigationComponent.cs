/*
 * Opens profiler snapshots in the viewer when the protocol requests it, then applies the requested
 * filters once a controller for the snapshot exists. Per-snapshot state is kept in a dictionary
 * keyed by path and guarded by a lock, since open requests and viewer snapshot-added events both
 * change it. An open request either reuses a live controller and selects its tab, or asks the
 * viewer to open the file. When the viewer later reports the snapshot, the controller is attached,
 * and both paths queue Apply on the threading service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.DotTrace.Api.Viewer;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Rider.DpaSolutionScope
{
   public class MonitoringNavigationComponent
   {
      /// <summary>
      /// Per-path state: when the file was last opened, the latest requested parameters, and the
      /// viewer controller, which is null until one is attached.
      /// </summary>
      private class SnapshotContext
      {
         /// <summary>
         /// UTC time of the last open. A request whose MaxRequiredTime is later than this forces
         /// the snapshot to be reopened.
         /// </summary>
         public DateTime MaxTime { get; set; }
         public DotTraceParameters? Parameters { get; set; }
         public ISnapshotControllerApi Controller { get; set; }

         /// <summary>
         /// Each call is skipped when Controller or its Filters is null. Parameters is read
         /// directly, so it must be set before Apply runs, which OnSnapshotOpenRequest does before
         /// queuing.
         /// </summary>
         public void Apply()
         {
            // A null Function falls back to the all-calls root.
            Controller?.Filters?.SetMergedFunctionRoot(Parameters.Function ?? JetBrains.Common.Util.Metadata.FunctionUIDm.AllCalls);
            Controller?.Filters?.SetRangeFilter(Parameters.Range);
            // For example, flags containing Allocations select the allocations subject, and
            // otherwise time is analysed.
            Controller?.Filters?.SetAnalysisSubjectFilter(Parameters.Flags.HasFlag(DotTraceFilterFlags.Allocations) ? AnalysisSubject.Allocations : AnalysisSubject.Time);
            Controller?.Filters?.SetUiFreezeFilter(Parameters.Flags.HasFlag(DotTraceFilterFlags.UiFreeze));
            Controller?.Filters?.SetThreadStateFilter(Parameters.Flags.HasFlag(DotTraceFilterFlags.OnlyRunningTime) ? ThreadState.Running : ThreadState.NotSelected);
         }
      }
      
      private readonly IDotTraceViewerApi myDotTraceViewerApi;
      private readonly IThreading myThreading;
      private readonly Lifetime myLifetime;
      private readonly object myLockObject = new object();
      private readonly Dictionary<FileSystemPath, SnapshotContext> myContexts = new Dictionary<FileSystemPath, SnapshotContext>();

      public MonitoringNavigationComponent(Lifetime lifetime, IDpaProtocolRoot protocolRoot, IDotTraceViewerApi dotTraceViewerApi, IThreading threading)
      {
         myThreading = threading;
         myLifetime = lifetime;
         myDotTraceViewerApi = dotTraceViewerApi;

         dotTraceViewerApi.Snapshots.AddRemove.Advise(lifetime, OnSnapshotAdded);
         protocolRoot.OpenDotTrace.Advise(lifetime, OnSnapshotOpenRequest);
         // Opening is reported as possible only when the viewer API is not the stub
         // implementation.
         protocolRoot.CanOpenDotTrace.Value = dotTraceViewerApi is not DotTraceViewerApiStub;
      }

      private void OnSnapshotOpenRequest(DotTraceParameters parameters)
      {
         // Requests with no parameters or no snapshot path are ignored.
         if (parameters?.Snapshot == null)
            return;

         lock (myLockObject)
         {
            var path = FileSystemPath.Parse(parameters.Snapshot);
            SnapshotContext context;
            if (myContexts.TryGetValue(path, out context))
            {
               // Example: the context was opened at 10:00 and a request needs data up to 10:05, so
               // the controller is closed and dropped for a fresh open. The same happens when the
               // viewer no longer lists the path, because removal events do not clear Controller.
               if (context.MaxTime < parameters.MaxRequiredTime || myDotTraceViewerApi.Snapshots.All(x => x.SnapshotPath != path))
               {
                  context.Controller?.CloseSnapshot();
                  context.Controller = null;
               }
            }
            else
            {
               context = new SnapshotContext();
               myContexts[path] = context;
            }

            context.Parameters = parameters;
            if (context.Controller == null)
            {
               myDotTraceViewerApi.OpenSnapshot(path, parameters.Name);
               // Controller stays null here until OnSnapshotAdded attaches one for this path.
               context.MaxTime = DateTime.UtcNow;
            }
            else
            {
               context.Controller.SelectTab();
            }

            // Due to race conditions previous call may not actually open snapshot
            // So just queued re-apply; 
            myThreading.ExecuteOrQueue(myLifetime, nameof(MonitoringNavigationComponent), context.Apply);
         }
      }

      private void OnSnapshotAdded(AddRemoveEventArgs<ISnapshotControllerApi> snapshot)
      {
         // Removal events are ignored, so a closed snapshot's context keeps its old controller
         // until the check in OnSnapshotOpenRequest clears it.
         if (!snapshot.IsAdding)
            return;

         var controller = snapshot.Value;
         lock (myLockObject)
         {
            // Only snapshots that were requested through this component get a controller; any
            // other added snapshot is left alone.
            if (myContexts.TryGetValue(controller.SnapshotPath, out var context))
            {
               context.Controller = controller;
               // Due to race conditions `OpenSnapshot` call may not actually open snapshot
               // So queued re-apply; 
               myThreading.ExecuteOrQueue(myLifetime, nameof(MonitoringNavigationComponent), context.Apply);
            }
         }
      }
   }
}
