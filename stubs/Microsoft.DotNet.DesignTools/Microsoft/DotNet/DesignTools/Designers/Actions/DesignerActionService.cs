// Stands in for the designer SDK's designer action service: a plain service that the designer registers on its surface.
using System;

namespace Microsoft.DotNet.DesignTools.Designers.Actions
{
  public class DesignerActionService
  {
    public DesignerActionService(IServiceProvider serviceProvider)
    {
    }
  }
}
