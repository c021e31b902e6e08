/*
 * Per-issue-type inspection settings: which inspections were requested, which are enabled, and
 * whether allocation checks run under debugging.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
    public interface IEnableInspectionsSettings
    {
        /// <summary>
        /// Requested and enabled are kept as separate maps, so the two may differ.
        /// </summary>
        IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections { get; }
        IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; }
        IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; }
        void SetEnable(IssueType type, bool value);
    }
}
