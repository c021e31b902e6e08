/*
 * Relays state and requests between the Rider frontend model and the Roslyn worker process, with
 * one solution component per concern. Each presenter subscribes in its constructor to a backend
 * source for the component's lifetime: the process manager, the monitors, the settings service or
 * the event collector. It then writes the resulting values into FrontendModel, mostly through
 * QueueInRdScheduler. The syntax tree presenter also carries calls and flags the other way, into
 * the worker's model through IRoslynFacade scopes, and converts backend event and node types into
 * their frontend counterparts. Sync statuses are mapped twice: to a status bar icon with a
 * localized message, and to a frontend sync status enum.
 */
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Backend.Features.Diagnostics;
using JetBrains.Rider.Model;
using JetBrains.Rider.Roslyn.Host.Presenters.Base;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.Core.Severity;
using JetBrains.Roslyn.Host.ExternalProcess;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Roslyn.Host.Integration.Monitor;
using JetBrains.Roslyn.Host.Integration.Settings;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Rider.Roslyn.Host.Resources;
using JetBrains.Roslyn.Host.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JetBrains.Rider.Roslyn.Host.Presenters
{
  /// <summary>
  /// Publishes the current worker process id to the frontend and, while a process id is present,
  /// lets the memory usage tracker query that worker.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RoslynProcessPidPresenter : BasePresenter
  {
    private readonly ILazy<RiderMemoryUsageTracker> myRiderMemoryUsageTracer;
    private readonly IRoslynFacade myFacade;

    public RoslynProcessPidPresenter(Lifetime lifetime, SolutionModel solutionModel,
      RoslynExternalProcessManager externalProcessManager, ILazy<RiderMemoryUsageTracker> riderMemoryUsageTracer,
      IRoslynFacade facade) :
      base(solutionModel)
    {
      myRiderMemoryUsageTracer = riderMemoryUsageTracer;
      myFacade = facade;
      // View calls ProcessIdHandler with each value together with a lifetime scoped to that value,
      // so work bound to it ends when the id changes.
      externalProcessManager.CurrentRoslynProcessId.View(lifetime, ProcessIdHandler);
    }

    private void ProcessIdHandler(Lifetime lf, int? pid)
    {
      // A null id is forwarded as well, so the frontend value is cleared when no worker process is
      // current.
      QueueInRdScheduler(() => { FrontendModel.CurrentRoslynProcessPid.Set(pid); });
      if (pid != null)
      {
        // The registration is bound to lf, the lifetime of this particular id, so a restarted
        // worker gets a new provider rather than an extra one.
        myRiderMemoryUsageTracer.Value.RegisterProcess(lf, new RoslynProvider(myFacade));
      }
    }

    /// <summary>
    /// Adapter the memory tracker calls to sample the worker, reaching it only through the facade
    /// it was given.
    /// </summary>
    private class RoslynProvider : RiderMemoryUsageTracker.IRiderProcessMemoryUsageProvider
    {
      private IRoslynFacade ft;

      public RoslynProvider(IRoslynFacade facade)
      {
        ft = facade;
      }

      public RiderMemoryUsageTracker.RiderProcess ProcessKind =>
        RiderMemoryUsageTracker.RiderProcess.RoslynWorkerProcess;

      /// <summary>
      /// Starts the worker's CollectMemoryConsumptionInfo call inside a facade model scope and
      /// awaits it, then copies working set, managed memory and peak working set into the tracker's
      /// info type.
      /// </summary>
      public async ValueTask<RiderMemoryUsageTracker.RiderProcessMemoryUsageInfo?> GetMemoryUsageInfoAsync(Lifetime lifetime)
      {
        var info = await ft.ScopeModelAsync(lifetime, async (lt, model) =>
        {
          return await model.CollectMemoryConsumptionInfo.Start(lt, Unit.Instance).AsTask();
        });

        // With no result from the scope, the tracker receives null instead of a zeroed record.
        if (info == null) return null;
        return new RiderMemoryUsageTracker.RiderProcessMemoryUsageInfo(info.WorkingSet, info.ManagedMemory,
          info.PeakWorkingSet);
      }
    }
  }

  /// <summary>
  /// Mirrors the monitor's readiness flag into FrontendModel.RoslynReady.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RoslynReadyPresenter : BasePresenter
  {
    private readonly RoslynReadyMonitor myMonitor;

    public RoslynReadyPresenter(Lifetime lifetime, SolutionModel solutionModel, RoslynReadyMonitor monitor) :
      base(solutionModel)
    {
      myMonitor = monitor;
      // ReadyChanged carries only Unit, so the handler re-reads myMonitor.Ready when it runs
      // instead of using an event payload.
      myMonitor.ReadyChanged.Advise(lifetime, OnReadChanged);

      // Seeds the frontend value directly so it is set before any change event arrives; later
      // updates go through the scheduler.
      FrontendModel.RoslynReady.Value = myMonitor.Ready;
    }

    private void OnReadChanged(Unit obj)
    {
      QueueInRdScheduler(() => { FrontendModel.RoslynReady.Value = myMonitor.Ready; });
    }
  }

  /// <summary>
  /// Connects the frontend syntax tree viewer with the worker's syntax tree model in both
  /// directions.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class RoslynSyntaxTreePresenter : BasePresenter
  {
    private readonly IRoslynFacade myRoslynFacade;

    public RoslynSyntaxTreePresenter(Lifetime lifetime, SolutionModel solutionModel, IRoslynFacade roslynFacade,
      RoslynInitializedMonitor roslynInitializedMonitor) : base(solutionModel)
    {
      myRoslynFacade = roslynFacade;

      // For each frontend syntax tree entry, request handlers are attached at once, while
      // subscriptions to worker events wait until Roslyn reports it is initialized.
      FrontendModel.RoslynSyntaxTree.Advise(lifetime, entry =>
      {
        entry.GetSyntaxNodeData.Advise(lifetime, InitializeAskForSyntaxNodeData);
        entry.UpdateRoslynSyntaxTree.SetAsync(InitializeUpdateRoslynSyntaxTree);
        entry.LoadChildrenOfNode.SetAsync(InitializeGetChildrenOfNode);

        // WhenTrue runs the block with a lifetime lt that lasts while Initialized stays true, so
        // the worker subscriptions made here are dropped when it turns false and set up again if
        // it turns true once more.
        roslynInitializedMonitor.Initialized.WhenTrue(lifetime, lt =>
        {
          InitializeFileHasChanged(lt);
          InitializeReceiveSyntaxTreeData(lt);
          InitializeSyntaxTreeUpdates(lt);
          InitializeIsActive(lt);
        });
      });
    }

    /// <summary>
    /// Forwards the file path to the worker's UpdateRoslynSyntaxTree call and awaits it; the
    /// worker's reply is discarded and the frontend receives Unit.
    /// </summary>
    private async Task<Unit> InitializeUpdateRoslynSyntaxTree(Lifetime lifetime, string path)
    {
      await myRoslynFacade.ScopeModelAsync(lifetime, async (lt, model) =>
      {
        return await model.RoslynSyntaxTree.Value.UpdateRoslynSyntaxTree.Start(lt, path).AsTask();
      });

      return Unit.Instance;
    }

    /// <summary>
    /// The list of ints is passed to the worker unchanged as the path identifying the node whose
    /// children are to be loaded.
    /// </summary>
    private async Task<Unit> InitializeGetChildrenOfNode(Lifetime lifetime, List<int> path)
    {
      await myRoslynFacade.ScopeModelAsync(lifetime, async (lt, model) =>
      {
        return await model.RoslynSyntaxTree.Value.LoadChildrenOfNode.Start(lt, path).AsTask();
      });

      return Unit.Instance;
    }

    /// <summary>
    /// Every syntax tree update the worker emits is converted to its frontend type and fired on the
    /// frontend signal.
    /// </summary>
    private void InitializeSyntaxTreeUpdates(Lifetime lifetime)
    {
      myRoslynFacade.ScopeModel(model =>
      {
        model.RoslynSyntaxTree.Value.SyntaxTreeUpdates.Advise(lifetime, nodeEvent =>
        {
          FrontendModel.RoslynSyntaxTree.Value.SyntaxTreeUpdates.Fire(ConvertBackendEvent(nodeEvent));
        });
      });
    }

    /// <summary>
    /// Runs opposite to the update relays: each change of the frontend IsActive flag is written
    /// into the worker's model.
    /// </summary>
    private void InitializeIsActive(Lifetime lifetime)
    {
      FrontendModel.RoslynSyntaxTree.Value.IsActive.Advise(lifetime, newValue =>
      {
        myRoslynFacade.ScopeModel(model => { model.RoslynSyntaxTree.Value.IsActive.Set(newValue); });
      });
    }

    /// <summary>
    /// Maps each of the four backend event subtypes to the frontend subtype with the same node id
    /// and converted node; the new-version event also carries the tree version. Any other subtype
    /// throws.
    /// </summary>
    private RdRoslynSyntaxTreeEventFrontend ConvertBackendEvent(RdRoslynSyntaxTreeEventBackend nodeEvent)
    {
      RdRoslynSyntaxTreeEventFrontend result;
      switch (nodeEvent)
      {
        case RdSyntaxTreeAddEventBackend add:
          result = new RdSyntaxTreeAddEventFrontend(add.NodeId, ConvertToFrontend(add.Node));
          break;
        case RdSyntaxTreeRemoveEventBackend remove:
          result = new RdSyntaxTreeRemoveEventFrontend(remove.NodeId, ConvertToFrontend(remove.Node));
          break;
        case RdSyntaxTreeUpdateEventBackend update:
          result = new RdSyntaxTreeUpdateEventFrontend(update.NodeId, ConvertToFrontend(update.Node));
          break;
        case RdSyntaxTreeNewVersionEventBackend newVersion:
          result = new RdSyntaxTreeNewVersionFrontend(newVersion.TreeVersion, newVersion.NodeId,
            ConvertToFrontend(newVersion.Node));
          break;
        default:
          throw new Exception("Unknown event type");
      }

      return result;
    }

    /// <summary>
    /// A null item gives null; otherwise the span is rebuilt field by field and the remaining node
    /// fields are passed through, with the additional data converted separately.
    /// </summary>
    private RdRoslynSyntaxItemFrontend? ConvertToFrontend(RdRoslynSyntaxItemBackend? item)
    {
      if (item == null)
      {
        return null;
      }

      var spanModel = new RdSpanFrontendModel(item.Span.StartLine, item.Span.StartColumn, item.Span.EndLine,
        item.Span.EndColumn);

      return new RdRoslynSyntaxItemFrontend(
        item.PathToNode, item.Type, item.Kind, item.IsToken, spanModel, item.Data,
        ConvertAdditionalDataToFrontend(item.AdditionalData));
    }

    /// <summary>
    /// Relays node detail data from the worker, converting it before firing it on the frontend.
    /// </summary>
    private void InitializeReceiveSyntaxTreeData(Lifetime lifetime)
    {
      myRoslynFacade.ScopeModel(model =>
      {
        model.RoslynSyntaxTree.Value.ReceiveSyntaxTreeData.Advise(lifetime, backendData =>
        {
          FrontendModel.RoslynSyntaxTree.Value.ReceiveSyntaxTreeData.Fire(ConvertDataToFrontend(backendData));
        });
      });
    }

    /// <summary>
    /// Null additional data stays null; otherwise the identifier, the modifier and accessor flags
    /// and NumberOfFlags are copied one to one.
    /// </summary>
    private RdRoslynSyntaxNodeAdditionalDataFrontend? ConvertAdditionalDataToFrontend(
      RdRoslynSyntaxNodeAdditionalDataBackend? data)
    {
      if (data == null)
      {
        return null;
      }

      return new RdRoslynSyntaxNodeAdditionalDataFrontend(data.Identifier, data.IsPublic, data.IsPrivate,
        data.IsProtected, data.IsInternal, data.IsAbstract, data.IsVirtual, data.IsStatic, data.IsReadonly,
        data.IsGetter, data.IsSetter, data.NumberOfFlags);
    }

    /// <summary>
    /// Fields, properties and methods are each converted as name/data pair lists; node type and
    /// kind pass through.
    /// </summary>
    private RdSyntaxTreeNodeDataFrontend ConvertDataToFrontend(RdSyntaxTreeNodeDataBackend data)
    {
      return new RdSyntaxTreeNodeDataFrontend(ConvertPairsToFrontend(data.Fields), ConvertPairsToFrontend(data.Properties),
        ConvertPairsToFrontend(data.Methods), data.NodeType, data.NodeKind);
    }

    /// <summary>
    /// Keeps the order of the pairs; an empty list gives an empty list.
    /// </summary>
    private List<RdPairFrontendModel> ConvertPairsToFrontend(List<RdPairBackendModel> pairs)
    {
      return pairs.Select(pair => new RdPairFrontendModel(pair.Name, pair.Data)).ToList();
    }

    /// <summary>
    /// Fire-and-forget: the node path and file path from the frontend are copied into the backend
    /// type and fired on the worker's GetSyntaxNodeData signal, with the answer arriving later
    /// through ReceiveSyntaxTreeData.
    /// </summary>
    private void InitializeAskForSyntaxNodeData(RdNodeAndFilePathsFrontend paths)
    {
      myRoslynFacade.ScopeModel(model =>
      {
        model.RoslynSyntaxTree.Value.GetSyntaxNodeData.Fire(new RdNodeAndFilePathsBackend(paths.NodePath,
          paths.FilePath));
      });
    }

    /// <summary>
    /// Forwards the worker's file-changed notifications, carrying the path, straight to the
    /// frontend signal.
    /// </summary>
    private void InitializeFileHasChanged(Lifetime lifetime)
    {
      myRoslynFacade.ScopeModel(model =>
      {
        model.RoslynSyntaxTree.Value.FileHasChanged.Advise(lifetime, path =>
        {
          FrontendModel.RoslynSyntaxTree.Value.FileHasChanged.Fire(path);
        });
      });
    }
  }

  /// <summary>
  /// Stores each severity the frontend sets as a custom severity for that diagnostic id in the
  /// solution-level Roslyn settings, converted with ToRoslynCustomSeverity.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class SetDiagnosticSeverityPresenter : BasePresenter
  {
    public SetDiagnosticSeverityPresenter(Lifetime lifetime, SolutionModel solutionModel,
      RoslynSettingsServiceSolutionLevel roslynSettingsServiceSolutionLevel) : base(solutionModel)
    {
      FrontendModel.SetDiagnosticSeverity.Advise(lifetime, parameters =>
      {
        roslynSettingsServiceSolutionLevel.SetCustomSeverity(parameters.DiagnosticId,
          parameters.Severity.ToRoslynCustomSeverity());
      });
    }
  }

  /// <summary>
  /// Drives the status bar icon from the sync status, the worker's unexpected exit and the enabled
  /// state; whichever writes last wins.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class StatusBarIconPresenter : BasePresenter
  {
    private readonly RoslynSyncStatusMonitor myRoslynSyncStatusMonitor;

    public StatusBarIconPresenter(Lifetime lifetime, SolutionModel solutionModel,
      RoslynExternalProcessManager externalProcess, RoslynEnabledMonitor roslynEnabledMonitor,
      RoslynSyncStatusMonitor roslynSyncStatusMonitor) : base(solutionModel)
    {
      myRoslynSyncStatusMonitor = roslynSyncStatusMonitor;

      // The first update runs directly in the constructor; later ones are queued on the scheduler.
      UpdateSyncStatus();

      myRoslynSyncStatusMonitor.SyncStatusChanged.Advise(lifetime, _ => { QueueInRdScheduler(UpdateSyncStatus); });
      // When the worker has exited unexpectedly, the icon switches to Failure with the matching
      // message.
      externalProcess.WorkerExitedUnexpectedly.WhenTrue(lifetime, _ =>
      {
        QueueInRdScheduler(() => FrontendModel.StatusBarIcon.Value =
          new RoslynStatusIcon(RoslynWorkerStatus.Failure,
            Strings.RoslynFrontendHost_RoslynWorkerExitedUnexpectedly));
      });
      // A change of the enabled state and the monitor's initialization both trigger the same
      // check.
      roslynEnabledMonitor.EnabledChanged.Advise(lifetime, _ => { VerifyRoslynEnabled(roslynEnabledMonitor); });
      roslynEnabledMonitor.Initialized.Advise(lifetime, _ => { VerifyRoslynEnabled(roslynEnabledMonitor); });
    }

    /// <summary>
    /// Acts only when Roslyn is disabled, showing the monitor's reason; becoming enabled does not
    /// change the icon here.
    /// </summary>
    private void VerifyRoslynEnabled(RoslynEnabledMonitor roslynEnabledMonitor)
    {
      QueueInRdScheduler(() =>
      {
        if (!roslynEnabledMonitor.Enabled)
        {
          SetDisabled(roslynEnabledMonitor.Reason);
        }
      });
    }

    private void UpdateSyncStatus()
    {
      var result = myRoslynSyncStatusMonitor.SyncStatus;
      // Created and Syncing show Progress, WaitingForResults shows Success, Failed shows Issues,
      // and Disabled shows the default disabled message; any other value throws.
      switch (result)
      {
        case RoslynSyncStatus.Created:
        case RoslynSyncStatus.Syncing:
          FrontendModel.StatusBarIcon.Value =
            new RoslynStatusIcon(RoslynWorkerStatus.Progress,
              Strings.RoslynFrontendHost_RunningTasks);
          break;
        case RoslynSyncStatus.WaitingForResults:
          FrontendModel.StatusBarIcon.Value =
            new RoslynStatusIcon(RoslynWorkerStatus.Success,
              Strings.RoslynFrontendHost_RoslynAnalyzersArePresentInSolution);
          break;
        case RoslynSyncStatus.Failed:
          FrontendModel.StatusBarIcon.Value =
            new RoslynStatusIcon(RoslynWorkerStatus.Issues, Strings.RoslynFrontendHost_ThereWereSomeIssues);
          break;
        case RoslynSyncStatus.Disabled:
          SetDisabled(null);
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(RoslynSyncStatusMonitor.SyncStatus), result, null);
      }
    }

    /// <summary>
    /// A null reason, as passed from UpdateSyncStatus, falls back to the generic disabled message.
    /// </summary>
    private void SetDisabled(string? reason)
    {
      FrontendModel.StatusBarIcon.Value =
        new RoslynStatusIcon(RoslynWorkerStatus.Disabled,
          reason ?? Strings.RoslynFrontendHost_RoslynDisabled);
    }
  }

  /// <summary>
  /// Exposes the sync status and the collected Roslyn events through FrontendModel.SyncStatus and
  /// FrontendModel.LastEvents.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class TestUtilsPresenter : BasePresenter
  {
    private readonly RoslynSyncStatusMonitor myRoslynSyncStatusMonitor;

    public TestUtilsPresenter(Lifetime lifetime, SolutionModel solutionModel,
      RoslynEventCollector eventCollector, RoslynSyncStatusMonitor roslynSyncStatusMonitor) : base(solutionModel)
    {
      myRoslynSyncStatusMonitor = roslynSyncStatusMonitor;

      myRoslynSyncStatusMonitor.SyncStatusChanged.Advise(lifetime, _ => { OnSyncStatusChanged(); });
      // Subscribing before the first read means a change in between still queues another update,
      // which reads the current status.
      UpdateSyncStatus();

      eventCollector.Collected.Advise(lifetime, OnEvent);
    }

    /// <summary>
    /// Item1 is the event and Item2 its accompanying string, paired into a RoslynEventInfo on the
    /// scheduler.
    /// </summary>
    private void OnEvent((RoslynEvent, string) eventInfo)
    {
      QueueInRdScheduler(() =>
      {
        // Each collected event is appended, so LastEvents grows by one per event.
        FrontendModel.LastEvents.Add(new RoslynEventInfo(eventInfo.Item1, eventInfo.Item2));
      });
    }

    private void OnSyncStatusChanged()
    {
      QueueInRdScheduler(UpdateSyncStatus);
    }

    private void UpdateSyncStatus()
    {
      var status = myRoslynSyncStatusMonitor.SyncStatus;
      // Disabled is reported as Created, so Created alone does not tell the two apart; an unknown
      // status throws.
      FrontendModel.SyncStatus.Value = status switch
      {
        RoslynSyncStatus.Created => RoslynWorkerSyncStatus.Created,
        RoslynSyncStatus.Syncing => RoslynWorkerSyncStatus.Syncing,
        RoslynSyncStatus.WaitingForResults => RoslynWorkerSyncStatus.WaitingForResults,
        RoslynSyncStatus.Failed => RoslynWorkerSyncStatus.Failed,
        RoslynSyncStatus.Disabled => RoslynWorkerSyncStatus.Created,
        _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
      };
    }
  }
}
