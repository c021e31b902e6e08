using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Collections.Viewable;

namespace DPA.Core.Presentation
{
    public interface IThresholdSettings
    {
        /// <summary>
        /// Values are in model units, with one threshold for each issue kind.
        /// </summary>
        IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds { get; }

        /// <summary>
        /// Sets threshold value based on current issueType's units
        /// </summary>
        void SetThreshold(IssueType type, long modelValue);
    }
}
