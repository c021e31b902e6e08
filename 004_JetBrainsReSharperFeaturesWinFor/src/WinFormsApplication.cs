/*
 * Runs queued actions on the Windows Forms message loop, acting as a scheduler. The constructor
 * installs a WindowsFormsSynchronizationContext as the current thread's context, and Queue posts
 * actions to it without waiting. Run then pumps messages until the application exits, so it must
 * be called on the constructing thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using JetBrains.Collections.Viewable;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core
{
  using Application = System.Windows.Forms.Application;

  public class WinFormsApplication : IScheduler
  {
    private readonly WindowsFormsSynchronizationContext myWindowsFormsSynchronizationContext;
    
    public WinFormsApplication()
    {
      myWindowsFormsSynchronizationContext = new WindowsFormsSynchronizationContext();
      SynchronizationContext.SetSynchronizationContext(myWindowsFormsSynchronizationContext);
    }
   
    public void Queue(Action action)
    {
      myWindowsFormsSynchronizationContext.Post(_ => action(), null);
    }

    public bool IsActive => true;

    public bool OutOfOrderExecution => false;

    public void Run()
    {
      Application.Run();
    }
  }
}
