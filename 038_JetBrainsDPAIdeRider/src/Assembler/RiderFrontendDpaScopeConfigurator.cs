/*
 * Registers Rider frontend implementations for DPA's solution and presentation scopes, while the
 * processing scope gets no registrations. In each scope the singletons live as long as the
 * lifetime passed to the setup method. A few of them are built immediately so they exist without
 * being requested.
 */
using System;
using System.Linq;
using BeatyBit.Armature;
using DPA.Core.Assembler;
using DPA.Core.SolutionComponents;
using DPA.Core.Util;
using JetBrains.Common.ArmatureExtension;
using JetBrains.DPA.Ide.Core.DpaSolutionScope;
using JetBrains.DPA.Ide.Rider.DpaPresentationScope;
using JetBrains.DPA.Ide.Rider.DpaSolutionScope;
using JetBrains.Lifetimes;
using DPA.Core.Session;
using JetBrains.Core;
using JetBrains.DPA.Ide.Core.Presentation;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;
using DPA.Core.DataCollector;

namespace JetBrains.DPA.Ide.Rider.Assembler
{
  public class RiderFrontendDpaScopeConfigurator : IDpaScopeConfigurator
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<RiderFrontendDpaScopeConfigurator>();

    public void SetupSolutionScope(SolutionScope scope, Lifetime lifetime)
    {
      var builder = scope.Builder;
      // Each interface here maps to a Rider class, and RiderDpaHelp is the only one built right
      // away.
      builder.Treat<IToolWindowActivator>().AsCreated<RiderToolWindowActivator>().AsSingleton(lifetime);
      builder.Treat<IStacktracePresenter>().AsCreated<RiderStacktracePresenter>().AsSingleton(lifetime);
      builder.Treat<IStatusBarInfoPresenter>().AsCreated<RiderStatusBarInfoPresenter>().AsSingleton(lifetime);
      builder.Treat<RiderDpaHelp>().AsIs().AsSingleton(lifetime);
      builder.Treat<IDpaToolWindowVisible>().AsCreated<DpaToolWindowVisible>().AsSingleton(lifetime);
      builder.Build<RiderDpaHelp>();
    }

    public void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime)
    {
    }

    public void SetupPresentationScope(PresentationScope scope, Lifetime lifetime)
    {
      var builder = scope.Builder;
      builder.Treat<HighlightingsSettingsSubscription>().AsIs().AsSingleton(lifetime);
      // Each tool window is wrapped in a Lazy, so it is built from this scope only when the
      // activator first reads Value, not when the activator itself is created.
      builder.Treat<RiderToolWindowContentActivator>().AsIs().UsingArguments(
          ForParameter.OfType<Lazy<AllocationIssuesToolWindow>>().UseValue(new Lazy<AllocationIssuesToolWindow>(() => builder.Build<AllocationIssuesToolWindow>())),
          ForParameter.OfType<Lazy<SqlIssuesToolWindow>>().UseValue(new Lazy<SqlIssuesToolWindow>(() => builder.Build<SqlIssuesToolWindow>())),
          ForParameter.OfType<Lazy<AspIssuesToolWindow>>().UseValue(new Lazy<AspIssuesToolWindow>(() => builder.Build<AspIssuesToolWindow>())),
          ForParameter.OfType<Lazy<ThresholdsToolWindow>>().UseValue(new Lazy<ThresholdsToolWindow>(() => builder.Build<ThresholdsToolWindow>())))
        .AsSingleton(lifetime);
      // Uses the DpaModel's ToggleSoftWrapIcon when it holds a value. When it is unset or null, a
      // FrontendIconModel for actions/toggleSoftWrap.svg is used instead.
      builder.Treat<IconModel>()
        .AsCreatedWith<DpaModel>(
          dpaModel => dpaModel.ToggleSoftWrapIcon.Maybe.ValueOrDefault ??
                      new FrontendIconModel("actions/toggleSoftWrap.svg")).AsSingleton(lifetime);
      builder.Treat<HighlightingServiceStateUpdater>().AsIs().AsSingleton(lifetime);
      // These three are built eagerly so they exist as soon as the presentation scope is set up;
      // the other registrations are created only when requested.
      builder.Build<HighlightingsSettingsSubscription>();
      builder.Build<RiderToolWindowContentActivator>();
      builder.Build<HighlightingServiceStateUpdater>();
    }
  }
}
