/*
 * Declares a ControlDesigner subclass that overrides nothing and adds no members.
 */
using System.Windows.Forms.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  internal class EmptyDesigner : ControlDesigner
  {
  }
}
