/*
 * Names source languages, with None as zero, and hides the type from editor completion lists.
 */
using System.ComponentModel;

namespace Microsoft.WinForms.Utilities.Shared
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum SourceLanguage
    {
        None = 0,
        CSharp,
        VisualBasic
    }
}
