/*
 * Supplies the backend's registrations for the solution and processing scopes and rejects
 * presentation scopes. The solution scope gets an overriding scope runner, a storage location
 * built from the database path, settings singletons and an eagerly built protocol solution service
 * that receives the solution scope itself. A processing scope is bound to the protocol processing
 * scope matching its build configuration; when none matches, setup is cancelled by an exception.
 * After that binding it registers persistence, completion and issue setters and issue-type
 * services, builds the setters and finishes with backend initialization.
 */
using System;
using BeatyBit.Armature;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.SolutionComponents;
using DPA.Core.Storage;
using DPA.Core.Util.Tasks;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Protocol.Backend.DpaProcessingScope;
using JetBrains.DPA.Protocol.Backend.DpaSolutionScope;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend.Assembler;

public class BackendDpaScopeConfigurator : IDpaScopeConfigurator
{
  private static readonly ILogger ourLogger = Logger.GetLogger<BackendDpaScopeConfigurator>();
  /// <summary>
  /// Used only to build the BackendStorageLocation registered in SetupSolutionScope.
  /// </summary>
  private FileSystemPath databasePath;

  public BackendDpaScopeConfigurator(FileSystemPath databasePath)
  {
    this.databasePath = databasePath;
  }

  public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
  {
    var builder = scope.Builder;

    // TreatOverride replaces any IScopeRunner registration already present in this scope's builder
    // with OnPlaceScopeRunner.
    builder.TreatOverride<IScopeRunner>().AsCreated<OnPlaceScopeRunner>().AsSingleton(lifetime);

    builder.Treat<IStorageLocation>().AsInstance(new BackendStorageLocation(databasePath));

    builder.Treat<IThresholdSettings>().AsCreated<BackendThresholdSettings>().AsSingleton(lifetime);
    builder.Treat<IOutdateSettings>().AsCreated<BackendOutdateSettings>().AsSingleton(lifetime);
    builder.Treat<IEnableInspectionsSettings>().AsCreated<BackendEnableInspectionsSettings>().AsSingleton(lifetime);
    builder.Treat<IAspAutoDisabledSettings>().AsCreated<BackendAspAutoDisabledSettings>().AsSingleton(lifetime);
    builder.Treat<IFilterSettings>().AsCreated<BackendFilterSettings>().AsSingleton(lifetime);

    // The parameter of type IProcessingScopeContainer receives this solution scope object itself
    // instead of a value resolved by the builder.
    builder.Treat<BackendProtocolSolutionService>().AsIs().UsingArguments(ForParameter
      .OfType<IProcessingScopeContainer>()
      .UseValue(scope)).AsSingleton(lifetime);
    builder.Build<BackendProtocolSolutionService>();
  }

  public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
  {
    var builder = scope.Builder;
    var sol = builder.Build<DpaProtocolSolution>();
    var buildConf = builder.Build<BuildConfigurationInfo>();
    // The build configuration of this processing scope is the key that selects which protocol
    // processing scope it serves.
    if (sol.ProcessingScopes.TryGetValue(buildConf, out var protocolScope))
    {
      // The Async flags are set before the instance is registered, so every component built later
      // in this scope already sees them enabled.
      protocolScope.ActualClosureAllocationIssues.Async = true;
      protocolScope.ActualLohAllocationIssues.Async = true;
      protocolScope.ActualTopSohAllocationIssues.Async = true;
      protocolScope.ActualSqlCommandCountIssues.Async = true;
      protocolScope.ActualSqlRecordCountIssues.Async = true;
      protocolScope.ActualSqlConnectionCountIssues.Async = true;
      protocolScope.ActualSqlCommandDurationIssues.Async = true;
      protocolScope.ActualAspControllerActionDurationIssues.Async = true;
      protocolScope.ActualAspHandlerDurationIssues.Async = true;
      protocolScope.ActualAspViewComponentDurationIssues.Async = true;
      protocolScope.SessionInfos.Async = true;
      builder.Treat<DpaProtocolProcessingScope>().AsInstance(protocolScope);
    }
    else
    {
      // Throwing aborts the rest of this method, so nothing is registered or built for a build
      // configuration that has no protocol scope.
      ourLogger.Warn($"no related protocol procesing scopes for {buildConf}");
      throw new OperationCanceledException("Processing scope creation cancelled due to no protocol bound entity");
    }

    SolutionScopeBuilder.RegisterBackendProcessingScopeComponents(scope, lifetime);

    // ProtocolPersistence and BackendIssueSetter both receive the ITaskScheduler tagged as high
    // priority in place of the untagged one.
    builder.Treat<ProtocolPersistence>().AsIs().UsingArguments(ForParameter.OfType<ITaskScheduler>()
      .UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);

    builder.Treat<BackendCompletionSetter>().AsIs().AsSingleton(lifetime);

    builder.Treat<BackendIssueSetter>().AsIs().UsingArguments(ForParameter.OfType<ITaskScheduler>()
      .UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)).AsSingleton(lifetime);

    scope.RegisterBackendProcessingScopeIssueComponents(lifetime);

    scope.RegisterIssueTypeServiceLocator<IIssueProtocolPersistence>(lifetime);

    // The setters are built only after the protocol scope instance, persistence and issue-type
    // services are registered, because those are what they may need to resolve.
    builder.Build<BackendCompletionSetter>();
    builder.Build<BackendIssueSetter>();

    // Called last, once the setters exist.
    SolutionScopeBuilder.InitBackend(scope);
  }

  public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
  {
    // This backend supplies no presentation scope, so any call to this method fails.
    throw new NotSupportedException();
  }

  /// <summary>
  /// Registers TIssueProtocolPersistence as a singleton IIssueProtocolPersistence in the issue-type
  /// scope builder for issueType, so each issue type can get its own implementation.
  /// </summary>
  public static void RegisterIssueTypeServices<TIssueProtocolPersistence>(ProcessingScope scope, Lifetime lifetime,
    IssueType issueType)
  {
    scope.GetIssueTypeScopeBuilder(issueType).Builder.Treat<IIssueProtocolPersistence>()
      .AsCreated<TIssueProtocolPersistence>()
      .AsSingleton(lifetime);
  }
}
