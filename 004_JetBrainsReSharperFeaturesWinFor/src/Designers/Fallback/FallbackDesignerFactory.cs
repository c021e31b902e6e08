/*
 * Chooses a fallback designer by component kind. Controls get FallbackControlDesigner, and
 * anything else, including null, gets FallbackComponentDesigner.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback
{
    internal class FallbackDesignerFactory : ComponentDesigner
    {
        public IDesigner Create(IComponent component)
        {
            if (component is Control)
                return new FallbackControlDesigner();
            return new FallbackComponentDesigner();
        }
    }
}
