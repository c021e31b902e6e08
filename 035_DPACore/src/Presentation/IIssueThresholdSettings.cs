using DPA.Core.Model;

namespace DPA.Core.Presentation
{
    public interface IIssueThresholdSettings
    {
        /// <summary>
        /// To be shown on UI
        /// Ex: MB, ms, count, reads
        /// </summary>
        string Units { get; }

        /// <summary>
        /// To be shown on UI
        /// Ex: Minimum live memory, Minimum query duration
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Converts between stored model values and the whole numbers shown on screen.
        /// </summary>
        int ConvertModel2Present(long value);

        long ConvertPresent2Model(int value);
        
        /// <summary>
        /// Converts a model value into the threshold below which issues are ignored.
        /// </summary>
        int ConvertModel2IgnoreThreshold(long value);
        
        /// <summary>
        /// Given in model units.
        /// </summary>
        long DefaultValue { get; }
    }
}
