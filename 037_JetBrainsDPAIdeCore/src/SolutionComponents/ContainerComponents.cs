/*
 * Collects solution-level IDE services behind a single object so that other code can reach them
 * through one dependency. Most services arrive as lazy wrappers, are null-checked in the
 * constructor and are resolved only when their property is read. The solution manager is held
 * directly, and the AI assistant is an optional lazy value that is not checked.
 */
using System;
using DPA.Core.Session;
using DPA.Core;
using DPA.Core.Presentation;
using DPA.Core.Resources;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Application.changes;
using JetBrains.Application.Components;
using JetBrains.Application.I18n;
using JetBrains.Application.PersistentMap;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.ActionsRevised.Loader;
using JetBrains.Application.UI.Help;
using JetBrains.Application.UI.Options.OptionsDialog;
using JetBrains.Common.Ide.Core.DocumentsMarkup;
using JetBrains.DocumentManagers;
using JetBrains.DPA.Ide.Core.Utlis;
using JetBrains.IDE.StackTrace;
using JetBrains.IDE.UI;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Caches;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.ReSharper.Psi.Caches;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;


namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  /// <summary>
  /// Registered as a solution component, so the container builds one instance per solution and
  /// supplies every constructor argument.
  /// </summary>
  [SolutionComponent]
  public class ContainerComponents
  {
    /// <summary>
    /// Each ILazy field defers creating its service until the matching property is first read.
    /// Services that are never used are never constructed.
    /// </summary>
    [NotNull] private readonly ILazy<ActionGroupHost> myActionGroupHost;
    [NotNull] private readonly ILazy<IActionDefs> myActionDefs;
    [NotNull] private readonly ILazy<BeControlsDataRuleProvider> myBeControlsDataRuleProvider;
    [NotNull] private readonly ILazy<IconHostBase> myIconHostBase;
    [NotNull] private readonly ILazy<DocumentManager> myDocumentManager;
    [NotNull] private readonly ILazy<IDocumentMarkupManager> myDocumentMarkupManager;
    [NotNull] private readonly ILazy<ITextControlManager> myTextControlManager;
    [NotNull] private readonly ILazy<StackTracePathResolverCache> myStackTracePathResolverCache;
    [NotNull] private readonly ILazy<IOptionsDialogViewOwner> myOptionsDialogViewOwner;
    [NotNull] private readonly ILazy<ISolutionCaches> mySolutionCaches;
    [NotNull] private readonly ILazy<DbDriverManager> myDbDriverManager;
    [NotNull] private readonly ILazy<IActiveConfigurationManager> myActiveConfigurationManager;
    [NotNull] private readonly ILazy<IDocumentChecksumsCache> myDocumentChecksumsCache;
    [NotNull] private readonly ILazy<ISymbolCache> mySymbolCache;
    [NotNull] private readonly ILazy<IFilterSettings> myFilterSettings;
    [NotNull] private readonly ILazy<IdeCustomization> myIdeCustomization;
    [NotNull] private readonly ILazy<PrioritySchedulers> myPrioritySchedulers;
    [NotNull] private readonly ILazy<ChangeManager> myChangeManager;
    /// <summary>
    /// The only dependency held eagerly, so it already exists by the time this component is built.
    /// </summary>
    [NotNull] private readonly SolutionManagerBase mySolutionManagerBase;
    /// <summary>
    /// It has no NotNull annotation and no constructor check. Absence is expressed through the
    /// Optional rather than through null.
    /// </summary>
    private readonly ILazy<Optional<IDpaAiAssistant>> myDpaAiAssistant;

    /// <summary>
    /// Stored as given, without the null guard the other dependencies get.
    /// </summary>
    public IsIdeDpaEnabledComponent IsIdeDpaEnabledComponent { get; }

    /// <summary>
    /// The arguments are injected by the component container. Their order differs slightly from the
    /// field order, which does not matter because every assignment is by name.
    /// </summary>
    public ContainerComponents(
      [NotNull] ILazy<ActionGroupHost> actionGroupHost,
      [NotNull] ILazy<IActionDefs> actionDefs,
      [NotNull] ILazy<BeControlsDataRuleProvider> beControlsDataRuleProvider,
      [NotNull] ILazy<IconHostBase> iconHostBase,
      [NotNull] ILazy<DocumentManager> documentManager,
      [NotNull] ILazy<IDocumentMarkupManager> documentMarkupManager,
      [NotNull] ILazy<ITextControlManager> textControlManager,
      [NotNull] ILazy<StackTracePathResolverCache> stackTracePathResolverCache,
      [NotNull] ILazy<IOptionsDialogViewOwner> optionsDialogViewOwner,
      [NotNull] ILazy<ISolutionCaches> solutionCaches,
      [NotNull] ILazy<DbDriverManager> dbDriverManager,
      [NotNull] ILazy<IActiveConfigurationManager> activeConfigurationManager,
      [NotNull] ILazy<IDocumentChecksumsCache> documentChecksumsCache,
      [NotNull] ILazy<ISymbolCache> symbolCache,
      [NotNull] ILazy<IFilterSettings> filterSettings,
      [NotNull] ILazy<IdeCustomization> ideCustomization,
      [NotNull] ILazy<PrioritySchedulers> prioritySchedulers,
      [NotNull] SolutionManagerBase solutionManagerBase,
      [NotNull] ILazy<ChangeManager> changeManager,
      IsIdeDpaEnabledComponent isIdeDpaEnabledComponent,
      ILazy<Optional<IDpaAiAssistant>> dpaAiAssistant
      )
    {
      IsIdeDpaEnabledComponent = isIdeDpaEnabledComponent;
      // Each guard rejects a null wrapper with ArgumentNullException naming the parameter. The
      // checks run top to bottom, so the first null argument in this order is the one reported.
      myActionGroupHost = actionGroupHost ?? throw new ArgumentNullException(nameof(actionGroupHost));
      myActionDefs = actionDefs ?? throw new ArgumentNullException(nameof(actionDefs));
      myBeControlsDataRuleProvider = beControlsDataRuleProvider ?? throw new ArgumentNullException(nameof(beControlsDataRuleProvider));
      myIconHostBase = iconHostBase ?? throw new ArgumentNullException(nameof(iconHostBase));
      myDocumentManager = documentManager ?? throw new ArgumentNullException(nameof(documentManager));
      myDocumentMarkupManager = documentMarkupManager ?? throw new ArgumentNullException(nameof(documentMarkupManager));
      myTextControlManager = textControlManager ?? throw new ArgumentNullException(nameof(textControlManager));
      myStackTracePathResolverCache = stackTracePathResolverCache ?? throw new ArgumentNullException(nameof(stackTracePathResolverCache));
      myOptionsDialogViewOwner = optionsDialogViewOwner ?? throw new ArgumentNullException(nameof(optionsDialogViewOwner));
      mySolutionCaches = solutionCaches ?? throw new ArgumentNullException(nameof(solutionCaches));
      myDbDriverManager = dbDriverManager ?? throw new ArgumentNullException(nameof(dbDriverManager));
      myActiveConfigurationManager = activeConfigurationManager ?? throw new ArgumentNullException(nameof(activeConfigurationManager));
      myDocumentChecksumsCache = documentChecksumsCache ?? throw new ArgumentNullException(nameof(documentChecksumsCache));
      mySymbolCache = symbolCache ?? throw new ArgumentNullException(nameof(symbolCache));
      myFilterSettings = filterSettings ?? throw new ArgumentNullException(nameof(filterSettings));
      myIdeCustomization = ideCustomization ?? throw new ArgumentNullException(nameof(ideCustomization));
      myPrioritySchedulers = prioritySchedulers ?? throw new ArgumentNullException(nameof(prioritySchedulers));
      mySolutionManagerBase = solutionManagerBase ?? throw new ArgumentNullException(nameof(solutionManagerBase));
      myChangeManager = changeManager ?? throw new ArgumentNullException(nameof(changeManager));
      // Assigned without a check. A null wrapper would only fail later, when DpaAiAssistant is
      // read.
      myDpaAiAssistant = dpaAiAssistant;
    }

    /// <summary>
    /// Each read calls GetValueSync, so the first access may construct the service on the calling
    /// thread. This class stores nothing extra, so repeated reads go back through the lazy wrapper.
    /// </summary>
    public ActionGroupHost ActionGroupHost => myActionGroupHost.GetValueSync();
    public IActionDefs ActionDefs => myActionDefs.GetValueSync();
    public BeControlsDataRuleProvider BeControlsDataRuleProvider => myBeControlsDataRuleProvider.GetValueSync();
    public IconHostBase IconHostBase => myIconHostBase.GetValueSync();
    public DocumentManager DocumentManager => myDocumentManager.GetValueSync();
    public IDocumentMarkupManager DocumentMarkupManager => myDocumentMarkupManager.GetValueSync();
    public ITextControlManager TextControlManager => myTextControlManager.GetValueSync();
    public StackTracePathResolverCache StackTracePathResolverCache => myStackTracePathResolverCache.GetValueSync();
    public IOptionsDialogViewOwner OptionsDialogViewOwner => myOptionsDialogViewOwner.GetValueSync();
    public ISolutionCaches SolutionCaches => mySolutionCaches.GetValueSync();
    public DbDriverManager DbDriverManager => myDbDriverManager.GetValueSync();
    public IActiveConfigurationManager ActiveConfigurationManager => myActiveConfigurationManager.GetValueSync();
    public IDocumentChecksumsCache DocumentChecksumsCache => myDocumentChecksumsCache.GetValueSync();
    public ISymbolCache SymbolCache => mySymbolCache.GetValueSync();
    public IFilterSettings FilterSettings => myFilterSettings.GetValueSync();
    public IdeCustomization IdeCustomization => myIdeCustomization.GetValueSync();
    public PrioritySchedulers PrioritySchedulers => myPrioritySchedulers.GetValueSync();
    public ChangeManager ChangeManager => myChangeManager.GetValueSync();
    /// <summary>
    /// Returned directly because this dependency is not lazy.
    /// </summary>
    public SolutionManagerBase SolutionManagerBase => mySolutionManagerBase;
    /// <summary>
    /// Uses Value rather than GetValueSync. The result may hold no assistant, so callers must check
    /// the Optional before using it.
    /// </summary>
    public Optional<IDpaAiAssistant> DpaAiAssistant => myDpaAiAssistant.Value;
  }
}
