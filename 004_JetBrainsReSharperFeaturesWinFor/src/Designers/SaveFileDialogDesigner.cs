/*
 * Overrides InitializeNewComponent with an empty body, so new components skip base initialization.
 */
using System.Collections;
using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
    internal class SaveFileDialogDesigner : ComponentDesigner
    {
        public override void InitializeNewComponent(IDictionary defaultValues)
        {
        }
    }
}
