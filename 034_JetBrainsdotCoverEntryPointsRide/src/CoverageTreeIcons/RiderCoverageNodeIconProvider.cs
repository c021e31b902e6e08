/*
 * Chooses the icon for a coverage tree node from its kind and modifier flags, replacing the
 * default node icon provider. Kind icons and modifier overlay icons come from two fixed tables,
 * and the constructor passes each table icon through the icon host. GetIcon composes the kind icon
 * with every matching modifier overlay and caches the result for each kind-and-modifier pair under
 * a lock.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.UI.Icons.ComposedIcons;
using JetBrains.ProjectModel.Resources;
using JetBrains.Rider.Backend.Platform.Icons;
using JetBrains.UI.Icons;
using JetBrains.dotCover.Core.CoverageTree;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters;
using JetBrains.dotCover.EntryPoints.Legacy.CoverageTree.Presenters.Interface;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.ReSharper.Psi.Resources;
using JetBrains.ReSharper.Feature.Services;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.CoverageTreeIcons
{
    [ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
    public class RiderCoverageNodeIconProvider : ICoverageNodeIconProvider, IHideImplementation<CoverageNodeIconProvider>
    {
        /// <summary>
        /// Grows by one entry for each distinct kind-and-modifier pair requested, and is read and
        /// written only inside the lock in GetIcon.
        /// </summary>
        private readonly IDictionary<Pair<CoverageNodeKind, CoverageNodeModifier>, IconId> myCache = new Dictionary<Pair<CoverageNodeKind, CoverageNodeModifier>, IconId>();
        private readonly ILogger myLogger = Logger.GetLogger<RiderCoverageNodeIconProvider>();

        /// <summary>
        /// Several kinds share an icon: for example, getters, setters, init-only setters, indexers
        /// and event accessors all use the method icon. A kind with no entry here falls back to the
        /// unknown icon.
        /// </summary>
        private readonly Dictionary<CoverageNodeKind, IconId> myNodeKindIcons = new Dictionary<CoverageNodeKind, IconId>
        {
            {CoverageNodeKind.Root, ProjectModelThemedIcons.SolutionFolder.Id},
            {CoverageNodeKind.SolutionRoot, ProjectModelThemedIcons.SolutionFolder.Id},
            {CoverageNodeKind.SolutionFolder, ProjectModelThemedIcons.SolutionFolder.Id},
            {CoverageNodeKind.Project, ProjectModelThemedIcons.Project.Id},
            {CoverageNodeKind.Assembly, ProjectModelThemedIcons.Assembly.Id},
            {CoverageNodeKind.Namespace, PsiSymbolsThemedIcons.Namespace.Id},
            {CoverageNodeKind.Class, PsiSymbolsThemedIcons.Class.Id},
            {CoverageNodeKind.Record, PsiSymbolsThemedIcons.Class.Id},
            {CoverageNodeKind.Interface, PsiSymbolsThemedIcons.Interface.Id},
            {CoverageNodeKind.Method, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.LocalFunction, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.Property, PsiSymbolsThemedIcons.Property.Id},
            {CoverageNodeKind.AutoProperty, PsiSymbolsThemedIcons.Property.Id},
            {CoverageNodeKind.PropertyGetter, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.PropertySetter, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.PropertyInitOnlySetter, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.Event, PsiSymbolsThemedIcons.Event.Id},
            {CoverageNodeKind.EventAdder, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.EventRemover, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.EventRaiser, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.Indexer, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.Constructor, PsiSymbolsThemedIcons.Constructor.Id},
            {CoverageNodeKind.AnonymousMethod, PsiSymbolsThemedIcons.AnonymousMethod.Id},
            {CoverageNodeKind.OwnCoverage, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.ExtensionMethod, PsiSymbolsThemedIcons.ExtensionMethod.Id},
            {CoverageNodeKind.InternalCompiledMethod, PsiSymbolsThemedIcons.Method.Id},
            {CoverageNodeKind.UnresolvedStateMachineMethod, PsiSymbolsThemedIcons.Method.Id}
        };

        /// <summary>
        /// Each key is tested as a bit mask against the node's modifier, so one node can collect
        /// several overlays.
        /// </summary>
        private readonly Dictionary<CoverageNodeModifier, IconId> myNodeModifierIcons = new Dictionary<CoverageNodeModifier, IconId>
        {
            {CoverageNodeModifier.Private, PsiSymbolsThemedIcons.ModifiersPrivate.Id},
            {CoverageNodeModifier.Protected, PsiSymbolsThemedIcons.ModifiersProtected.Id},
            {CoverageNodeModifier.Internal, PsiSymbolsThemedIcons.ModifiersInternal.Id},
            {CoverageNodeModifier.ProtectedInternal, PsiSymbolsThemedIcons.ModifiersProtectedInternal.Id},
            {CoverageNodeModifier.Static, PsiSymbolsThemedIcons.ModifiersStatic.Id}
        };

        /// <summary>
        /// Used when a kind has no entry in the kind table.
        /// </summary>
        private readonly IconId myUndefinedIcon = ProjectModelThemedIcons.Unknown.Id;

        /// <summary>
        /// The icons in both tables are passed through iconHost.Transform when the component is
        /// created. The fallback unknown icon is not among them.
        /// </summary>
        public RiderCoverageNodeIconProvider(IconHost iconHost)
        {
            foreach (var icon in myNodeKindIcons.Values)
                iconHost.Transform(icon);
            foreach (var icon in myNodeModifierIcons.Values)
                iconHost.Transform(icon);
        }

        [NotNull]
        public virtual IconId GetIcon(CoverageNodeKind kind, CoverageNodeModifier modifier)
        {
            // Dictionary does not support concurrent writes, so the lookup, the computation and
            // the store all run under one lock, and the cache and logger are touched only inside
            // it.
            lock (myCache)
            {
                var pair = new Pair<CoverageNodeKind, CoverageNodeModifier>(kind, modifier);
                if (myCache.TryGetValue(pair, out var result))
                    return result;

                // An unknown kind logs an error and uses the unknown icon. That result is still
                // composed and cached, so the error is logged once for each pair.
                if (!myNodeKindIcons.TryGetValue(kind, out result))
                {
                    result = myUndefinedIcon;

                    myLogger.Error($"Node kind '{kind}' is not supported");
                }

                var mergedIcons = new List<IconId>();
                // A key matches when all of its bits are set in modifier. For example, a modifier
                // that combines the Private and Static bits adds both the private and the static
                // overlays.
                foreach (var keyValuePair in myNodeModifierIcons)
                    if ((modifier & keyValuePair.Key) == keyValuePair.Key)
                        mergedIcons.Add(keyValuePair.Value);

                // With no matching overlay, the plain kind icon is cached. Otherwise the kind icon
                // is placed first in the composed icon, followed by the overlays in the order the
                // table yields them.
                if (mergedIcons.Count > 0)
                {
                    mergedIcons.Insert(0, result);
                    result = CompositeIconId.Compose(mergedIcons.ToArray());
                }

                myCache[pair] = result;

                return result;
            }
        }
    }
}
