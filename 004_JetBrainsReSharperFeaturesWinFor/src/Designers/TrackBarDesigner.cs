/*
 * TrackBar designer whose selection rules allow resizing from every side, except across the bar's
 * thickness when AutoSize is on.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
    internal class TrackBarDesigner : ControlDesigner
    {
        public TrackBarDesigner()
        {
            AutoResizeHandles = true;
        }

        public override SelectionRules SelectionRules
        {
            get
            {
                var selectionRules = base.SelectionRules;
                // AllSizeable is added first, then trimmed. With AutoSize, a horizontal bar keeps
                // only its left and right handles, and a vertical bar keeps only its top and
                // bottom handles. Without AutoSize, all four remain.
                selectionRules |= SelectionRules.AllSizeable;
                var trackBar = (TrackBar) Component;
                if (trackBar.AutoSize)
                    switch (trackBar.Orientation)
                    {
                        case Orientation.Horizontal:
                            selectionRules &= ~(SelectionRules.TopSizeable | SelectionRules.BottomSizeable);
                            break;
                        case Orientation.Vertical:
                            selectionRules &= ~(SelectionRules.LeftSizeable | SelectionRules.RightSizeable);
                            break;
                    }

                return selectionRules;
            }
        }
    }
}
