/*
 * Property grid designer that makes resize handles depend on AutoSize and removes scrolling and
 * padding properties before the base filter runs.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
    internal class PropertyGridDesigner : ControlDesigner
    {
        public PropertyGridDesigner()
        {
            AutoResizeHandles = true;
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            properties.Remove("AutoScroll");
            properties.Remove("AutoScrollMargin");
            properties.Remove("DockPadding");
            properties.Remove("AutoScrollMinSize");
            base.PreFilterProperties(properties);
        }
    }
}
