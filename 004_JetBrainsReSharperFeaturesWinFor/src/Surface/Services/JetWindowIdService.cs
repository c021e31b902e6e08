/*
 * Publishes the designer window's id into a shared viewable property, unless the unembedding
 * environment variable is set.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class JetWindowIdService
  {
    private readonly IViewableProperty<string> myProcessWindowId;
        

    
    public JetWindowIdService(IViewableProperty<string> processWindowId)
    {
      myProcessWindowId = processWindowId;
    }
    
    public void UpdateWindowId(string id)
    {
      // Any non-empty value of the variable turns updates off, so the property keeps whatever
      // value it had before.
      if (!StringUtil.IsNullOrEmpty(Environment.GetEnvironmentVariable("WINFORMS_DESIGNER_UNEMBEDDING_MODE")))
        return;
      myProcessWindowId.Value = id;
    }
  }
}
