/*
 * Control designer that draws a dashed outline over the control's client area, so a control with
 * no other designer stays visible on the design surface.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback
{
    internal class FallbackControlDesigner : ControlDesigner
    {
        protected virtual void DrawBorder(Graphics graphics)
        {
            var control = Component as Control;
            // Non-controls and hidden controls get no outline.
            if (control == null || !control.Visible)
                return;

            using (var pen = GetBorderPen())
            {
                // DrawRectangle with a one-pixel pen covers width+1 by height+1 pixels. A 100×50
                // client rectangle is shrunk to 99×49 so the right and bottom lines stay inside.
                var rectangle = Control.ClientRectangle;
                rectangle.Width -= 1;
                rectangle.Height -= 1;

                graphics.DrawRectangle(pen, rectangle);
            }
        }

        protected override void OnPaintAdornments(PaintEventArgs pe)
        {
            DrawBorder(pe.Graphics);
            base.OnPaintAdornments(pe);
        }

        protected Pen GetBorderPen()
        {
            // A background with brightness below 0.5 gets a lighter pen, and any other background
            // gets a darker one, so the line contrasts with it. The caller must dispose the pen.
            return new Pen(Control.BackColor.GetBrightness() < 0.5
                    ? ControlPaint.Light(Control.BackColor)
                    : ControlPaint.Dark(Control.BackColor))
                {DashStyle = DashStyle.Dash};
        }
    }
}
