/*
 * Publishes designer errors by setting a viewable property, so subscribers to that property
 * receive the latest exception. Each call replaces the previous value.
 */
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Rd.Base;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class DesignerExceptionService
  {
    private readonly IViewableProperty<ExternalException> myDesignerModelErrorMessage;

    public DesignerExceptionService(IViewableProperty<ExternalException> designerModelErrorMessage)
    {
      myDesignerModelErrorMessage = designerModelErrorMessage;
    }

    public void ProcessException(ExternalException externalException)
    {
      myDesignerModelErrorMessage.Value = externalException;
    }

    public void ProcessException(Exception externalException)
    {
      // A general exception is converted into an ExternalException that carries its message, its
      // printed text including the stack, and the PUSH_PARENT_VIEW presentation.
      myDesignerModelErrorMessage.Value = new ExternalException(externalException.Message, externalException.PrintToString(), ExceptionPresentation.PUSH_PARENT_VIEW);
    }
  }
}
