/*
 * Asks for confirmation before opening or exporting many snapshots at once. Each check returns
 * true, meaning the caller should stop, only when the count is above 5 and the user answers No.
 * For example, a count of 5 returns false with no prompt, and a count of 6 prompts and returns
 * false on Yes.
 */
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Helpers.Actions
{
    public static class MultipleSnapshotsActions
    {
        public const int OpenSnapshotThreshold = 5;
        public const int ExportSnapshotThreshold = 5;

        public static bool TooManyToOpen(int count)
        {
            // The shared message template is filled with the open verb and the count, and export
            // below uses the same template with its own verb.
            if (count > OpenSnapshotThreshold &&
                !MessageBox.ShowYesNo(string.Format(UIResources.TooManySnapshotsSimulatneously, UIResources.TooManySnapshotsSimulatneously_Open, count)))
                return true;
            return false;
        }

        public static bool TooManyToExport(int count)
        {
            if (count > ExportSnapshotThreshold &&
                !MessageBox.ShowYesNo(string.Format(UIResources.TooManySnapshotsSimulatneously, UIResources.TooManySnapshotsSimulatneously_Export, count)))
                return true;
            return false;
        }
    }
}
