/*
 * Plain component designer the fallback factory returns for non-control components.
 */
using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback
{
    internal class FallbackComponentDesigner : ComponentDesigner
    {
        
    }
}
