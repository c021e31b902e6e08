// Stands in for the designer SDK's designer action service, here the Framework's own.
using System;

namespace Microsoft.DotNet.DesignTools.Designers.Actions
{
  public class DesignerActionService : System.ComponentModel.Design.DesignerActionService
  {
    public DesignerActionService(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
  }
}
