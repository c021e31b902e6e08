/*
 * Wires IDE-side DPA services into the DPA core's dependency-injection scopes by wrapping another
 * IDpaScopeConfigurator. Each Setup method first adds registrations to the scope's Armature
 * builder and then passes the same scope to the wrapped configurator. Only after that does it
 * resolve selected components, so they are created up front. Solution-scope setup also copies host
 * instances from ContainerComponents into the builder, and attaches several resolved services to
 * SolutionScopeComponent, clearing them when the lifetime ends. The static
 * RegisterIssueTypeServices overloads register services in the sub-scope that belongs to one
 * IssueType.
 */
using BeatyBit.Armature;
using BeatyBit.Armature.Core;
using JetBrains.Application.changes;
using JetBrains.Application.Components;
using JetBrains.Application.PersistentMap;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.ArmatureExtension;
using JetBrains.Common.Ide.Core.DocumentsMarkup;
using JetBrains.DocumentManagers;
using JetBrains.DPA.Ide.Core.DpaPresentationScope;
using JetBrains.DPA.Ide.Core.DpaProcessingScope;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.DPA.Ide.Core.DpaSolutionScope.Backend;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Protocol.Core;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Presentation.Impl;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Storage;
using DPA.Core.Storage.Impl;
using DPA.Core.Util.Tasks;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.IDE.StackTrace;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Caches;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.ReSharper.Psi.Caches;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.Assembler
{
	/// <summary>
	/// Decorator over another scope configurator: its own registrations and the wrapped
	/// configurator's registrations end up in one shared builder per scope.
	/// </summary>
	public class CommonIdeDpaScopeConfigurator : IDpaScopeConfigurator
	{
		/// <summary>
		/// Called from every Setup method except SetupSessionScope, after most of this class's
		/// registrations and before any Build call.
		/// </summary>
		private readonly IDpaScopeConfigurator myConfigurator;
		/// <summary>
		/// Host-owned instances that InjectComponents exposes to the solution scope through factory
		/// registrations.
		/// </summary>
		private readonly ContainerComponents myComponents;
		private static readonly ILogger ourLogger = Logger.GetLogger<CommonIdeDpaScopeConfigurator>();
		public CommonIdeDpaScopeConfigurator(
			IDpaScopeConfigurator configurator,
			ContainerComponents components)
		{
			myConfigurator = configurator;
			myComponents = components;
		}

		/// <summary>
		/// Steps run in a fixed order: host instances and singletons are registered, the wrapped
		/// configurator adds its part, two more setter services are registered, and only then are
		/// components built, so the Build calls run against the full set of registrations.
		/// </summary>
		public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
		{
			// Requires the SolutionScope to be a StandardScope; any other scope type makes this
			// cast throw InvalidCastException.
			Builder builder = ((StandardScope)scope).Builder;
			InjectComponents(builder, myComponents);
			// Treat<I>().AsCreated<C>() maps an interface to its implementation, and AsSingleton
			// keeps one instance tied to the given lifetime.
			builder.Treat<ISqlDisableDevartMonitor>(null).AsCreated<SqlDisableDevartMonitor>(null).AsSingleton(lifetime);
			builder.Treat<IStorageLocation>(null).AsCreated<StorageLocation>(null).AsSingleton(lifetime);
			// AsIs registers a concrete type as itself rather than behind an interface.
			builder.Treat<DpaHost>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<ActiveConfigurationManagerService>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<IThresholdSettings>(null).AsCreated<ThresholdSettings>(null).AsSingleton(lifetime);
			builder.Treat<IOutdateSettings>(null).AsCreated<OutdateSettings>(null).AsSingleton(lifetime);
			builder.Treat<IEnableInspectionsSettings>(null).AsCreated<EnableInspectionsSettings>(null).AsSingleton(lifetime);
			builder.Treat<IAspAutoDisabledSettings>(null).AsCreated<AspAutoDisabledSettings>(null).AsSingleton(lifetime);
			((ScopeWithIssueTypeSubScopes)scope).RegisterIssueTypeServiceLocator<IIssueThresholdSettings>(lifetime);
			IssueTypeScopesRegistrations.RegisterSolutionScopeIssueComponents(scope, lifetime);
			builder.Treat<SolutionStatisticsStub>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<SessionStatisticsStub>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<FrontendOutdateSettingSetterService>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<FrontendEnableInspectionsSettingsSetterService>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<FrontendAspAutoDisabledSettingsSetterService>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<FrontendStorageLocation>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<FrontendIsDpaEnabledPropertyBinding>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<IStringLoader>(null).AsCreated<StringLoader>(null).AsSingleton(lifetime);
			builder.Treat<ICompletionSource>(null).AsCreated<FrontendCompletionSource>(null).AsSingleton(lifetime);
			// The wrapped configurator runs after the registrations above and before the filter
			// and threshold setter services below are registered.
			myConfigurator.SetupSolutionScope(scope, lifetime);
			builder.Treat<FrontendFilterSetterService>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<FrontendThresholdSetterService>(null).AsIs().AsSingleton(lifetime);
			// Resolves these singletons now instead of waiting for their first request.
			builder.Build<DpaHost>();
			builder.Build<ActiveConfigurationManagerService>();
			builder.Build<FrontendIsDpaEnabledPropertyBinding>();
			builder.Build<SolutionStatisticsStub>();
			builder.Build<SessionStatisticsStub>();
			builder.Build<FrontendFilterSetterService>();
			builder.Build<FrontendThresholdSetterService>();
			builder.Build<FrontendOutdateSettingSetterService>();
			builder.Build<FrontendEnableInspectionsSettingsSetterService>();
			builder.Build<FrontendAspAutoDisabledSettingsSetterService>();
			builder.Build<FrontendStorageLocation>();
			builder.Build<IEnableInspectionsSettings>();
			SolutionScopeComponent solutionScopeComponent = builder.Build<SolutionScopeComponent>();
			// Bracket resolves and assigns the service immediately and sets the property back to
			// null when the lifetime terminates, so SolutionScopeComponent does not hold it past
			// the scope.
			lifetime.Bracket(
				() => solutionScopeComponent.ThresholdSettings = builder.Build<IThresholdSettings>(),
				() => solutionScopeComponent.ThresholdSettings = null);
			lifetime.Bracket(
				() => solutionScopeComponent.CompletionSource = builder.Build<ICompletionSource>(),
				() => solutionScopeComponent.CompletionSource = null);
			lifetime.Bracket(
				() => solutionScopeComponent.StacktracePresenter = builder.Build<IStacktracePresenter>(),
				() => solutionScopeComponent.StacktracePresenter = null);
		}

		/// <summary>
		/// Binds IIssueThresholdSettings to TIssueThresholdSettings in one issue type's sub-scope
		/// and publishes the resolved instance to SolutionScopeComponent under that issue type.
		/// Example: for issue type X, SetIssueThresholdSettings(X, settings) runs now and
		/// SetIssueThresholdSettings(X, null) runs when the lifetime ends.
		/// </summary>
		public static void RegisterIssueTypeServices<TIssueThresholdSettings>(SolutionScope scope, Lifetime lifetime, IssueType issueType)
		{
			// The scope must be a ScopeWithIssueTypeSubScopes, otherwise the cast throws.
			StandardScope issueTypeScope = ((ScopeWithIssueTypeSubScopes)scope).GetIssueTypeScopeBuilder(issueType);
			Builder builder = issueTypeScope.Builder;
			builder.Treat<IIssueThresholdSettings>(null).AsCreated<TIssueThresholdSettings>(null).AsSingleton(lifetime);
			SolutionScopeComponent solutionScopeComponent = builder.Build<SolutionScopeComponent>();
			lifetime.Bracket(
				() => solutionScopeComponent.SetIssueThresholdSettings(issueType, builder.Build<IIssueThresholdSettings>()),
				() => solutionScopeComponent.SetIssueThresholdSettings(issueType, null));
		}

		/// <summary>
		/// Frontend and protocol registrations come first, then the wrapped configurator, then two
		/// components are built eagerly.
		/// </summary>
		public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
		{
			Builder builder = scope.Builder;
			SolutionScopeBuilder.RegisterFrontendProcessingScopeComponents(scope, lifetime);
			// UsingArguments makes FrontendReadyIssuesProvider's ITaskScheduler parameter resolve
			// with the SchedulerHighPriorityToken tag, so it gets the scheduler registered under
			// that tag.
			builder.Treat<IReadyIssuesProvider>(null).AsCreated<FrontendReadyIssuesProvider>(null).UsingArguments(
				new object[]
				{
					ForParameter.OfType<ITaskScheduler>().UseTag(SchedulerPriorityTokens.SchedulerHighPriorityToken)
				}).AsSingleton(lifetime);
			// DpaProtocolProcessingScope is never constructed directly; the factory resolves the
			// DpaProcessingScopeProtocolStub singleton and returns its DpaProtocolProcessingScope
			// property.
			builder.Treat<DpaProtocolProcessingScope>(null).AsCreatedWith(delegate(DpaProcessingScopeProtocolStub dpaVsProtocolProcessingScope)
			{
				return dpaVsProtocolProcessingScope.DpaProtocolProcessingScope;
			}).AsSingleton(lifetime);
			builder.Treat<IMetadataLoader>(null).AsCreated<InternedLoader>(null).AsSingleton(lifetime);
			builder.Treat<DpaProcessingScopeProtocolStub>(null).AsIs().AsSingleton(lifetime);
			((ScopeWithIssueTypeSubScopes)scope).RegisterIssueTypeServiceLocator<IIssueLoader>(lifetime);
			FrontendProcessingIssueTypeScopesRegistrations.RegisterFrontendProcessingScopeIssueComponents(scope, lifetime);
			myConfigurator.SetupProcessingScope(scope, lifetime);
			// Eager builds run only after the wrapped configurator has added its registrations.
			builder.Build<DpaProcessingScopeProtocolStub>();
			builder.Build<ICodebaseFilterService>();
		}

		/// <summary>
		/// Registers presentation-scope tool windows, indicators, statistics and highlighting as
		/// lifetime-bound singletons. It then lets the wrapped configurator add its part and builds
		/// three of them eagerly.
		/// </summary>
		public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
		{
			Builder builder = scope.Builder;
			builder.Treat<HighlightingService>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<SqlDisableDevartWarning>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<AllocationIssuesToolWindow>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<SqlIssuesToolWindow>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<AspIssuesToolWindow>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<ThresholdsToolWindow>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<IssuesThrottlingCounts>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<IndicatorIssuesCount>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<UIEventsStatistics>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<IndicatorUpdater>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<PresentingProcessingStateProvider>(null).AsIs().AsSingleton(lifetime);
			builder.Treat<IIssuePayloadFilterMatcher>(null).AsCreated<IssuePayloadFilterMatcher>(null).AsSingleton(lifetime);
			myConfigurator.SetupPresentationScope(scope, lifetime);
			builder.Build<UIEventsStatistics>();
			builder.Build<IndicatorUpdater>();
			builder.Build<HighlightingService>();
		}

		/// <summary>
		/// Registers nothing for the session scope and does not forward to the wrapped
		/// configurator.
		/// </summary>
		public void SetupSessionScope(SessionScope scope)
		{
		}

		/// <summary>
		/// Presentation-scope counterpart of the threshold overload: binds
		/// IIssuePayloadFilterMatcher to TIssuePayloadMatcher in the issue type's sub-scope. Unlike
		/// the solution overload, nothing is built or published here.
		/// </summary>
		public static void RegisterIssueTypeServices<TIssuePayloadMatcher>(PresentationScope scope, Lifetime lifetime, IssueType issueType)
		{
			StandardScope issueTypeScope = ((ScopeWithIssueTypeSubScopes)scope).GetIssueTypeScopeBuilder(issueType);
			Builder builder = issueTypeScope.Builder;
			builder.Treat<IIssuePayloadFilterMatcher>(null).AsCreated<TIssuePayloadMatcher>(null).AsSingleton(lifetime);
		}

		/// <summary>
		/// Each registration is a factory that reads the matching ContainerComponents property when
		/// the builder resolves that type, so the container returns the host's instance instead of
		/// constructing one. None of these registrations is marked AsSingleton.
		/// </summary>
		private void InjectComponents(Builder builder, ContainerComponents components)
		{
			builder.Treat<ActionGroupHost>(null).AsCreatedWith(() => components.ActionGroupHost);
			builder.Treat<IActionDefs>(null).AsCreatedWith(() => components.ActionDefs);
			builder.Treat<BeControlsDataRuleProvider>(null).AsCreatedWith(() => components.BeControlsDataRuleProvider);
			builder.Treat<IconHostBase>(null).AsCreatedWith(() => components.IconHostBase);
			builder.Treat<SolutionManagerBase>(null).AsCreatedWith(() => components.SolutionManagerBase);
			builder.Treat<DocumentManager>(null).AsCreatedWith(() => components.DocumentManager);
			builder.Treat<IDocumentMarkupManager>(null).AsCreatedWith(() => components.DocumentMarkupManager);
			builder.Treat<ITextControlManager>(null).AsCreatedWith(() => components.TextControlManager);
			builder.Treat<StackTracePathResolverCache>(null).AsCreatedWith(() => components.StackTracePathResolverCache);
			builder.Treat<IOptionsDialogViewOwner>(null).AsCreatedWith(() => components.OptionsDialogViewOwner);
			builder.Treat<ISymbolCache>(null).AsCreatedWith(() => components.SymbolCache);
			builder.Treat<ISolutionCaches>(null).AsCreatedWith(() => components.SolutionCaches);
			builder.Treat<DbDriverManager>(null).AsCreatedWith(() => components.DbDriverManager);
			builder.Treat<IActiveConfigurationManager>(null).AsCreatedWith(() => components.ActiveConfigurationManager);
			builder.Treat<ChangeManager>(null).AsCreatedWith(() => components.ChangeManager);
			builder.Treat<IDocumentChecksumsCache>(null).AsCreatedWith(() => components.DocumentChecksumsCache);
			builder.Treat<IsIdeDpaEnabledComponent>(null).AsCreatedWith(() => components.IsIdeDpaEnabledComponent);
			builder.Treat<IFilterSettings>(null).AsCreatedWith(() => components.FilterSettings);
			builder.Treat<IdeCustomization>(null).AsCreatedWith(() => components.IdeCustomization);
			builder.Treat<PrioritySchedulers>(null).AsCreatedWith(() => components.PrioritySchedulers);
			// The Optional wrapper itself is the registered type, so consumers must request
			// Optional<IDpaAiAssistant> rather than IDpaAiAssistant.
			builder.Treat<Optional<IDpaAiAssistant>>(null).AsCreatedWith(() => components.DpaAiAssistant);
		}
	}
}
