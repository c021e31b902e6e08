/*
 * Maps keys to actions. AddBinding wraps a handler so that the service it needs is looked up from
 * the provider each time the key fires, not when the key is bound. HandleKey runs the bound action
 * and ignores keys that have no binding.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Keyboard
{
  public class JetKeyboardService : IDesignerKeyboardService
  {
    private readonly IServiceProvider myProvider;
    private readonly Dictionary<Keys, Action> myKeyboardHandlers = new();

    public JetKeyboardService(IServiceProvider serviceProvider)
    {
      myProvider = serviceProvider;
    }

    public void AddBinding<T>(Keys keyCode, Action<T> action) where T : class
    {
      var del = new Action(() =>
      {
        var service = myProvider.GetService<T>();
        action(service);
      });
      
      // Binding a key again replaces its earlier handler.
      myKeyboardHandlers[keyCode] = del;
    }

    public void HandleKey(Keys keyCode)
    {
      if (myKeyboardHandlers.TryGetValue(keyCode, out var action))
      {
        action();
      }
    }
  }
}
