/*
 * Records designer undo units on two private stacks instead of using the base engine's history.
 * One flag gates recording, undo and redo. TryUndo moves a unit from the undo stack to the redo
 * stack, and TryRedo moves it back, so the two stacks always hold each recorded unit exactly once.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class JetUndoEngine : UndoEngine
  {
    private readonly System.Collections.Generic.Stack<UndoEngine.UndoUnit> myUndoStack = new System.Collections.Generic.Stack<UndoEngine.UndoUnit>();
    private readonly System.Collections.Generic.Stack<UndoEngine.UndoUnit> myRedoStack = new System.Collections.Generic.Stack<UndoEngine.UndoUnit>();

    public JetUndoEngine(IServiceProvider provider) : base(provider)
    {
    }
    
    /// <summary>
    /// Defaults to false, so nothing is recorded and neither operation runs until a caller turns it
    /// on. Units added while it is off are dropped for good.
    /// </summary>
    public bool EnableUndoRedo { get; set; }
    
    private bool EnableUndo => myUndoStack.Count > 0 && EnableUndoRedo;
    private bool EnableRedo => myRedoStack.Count > 0 && EnableUndoRedo;

    public void TryUndo()
    {
      if (!EnableUndo)
      {
        return;
      }
      var old = myUndoStack.Pop();
      old.Undo();
      myRedoStack.Push(old);
    }

    public void TryRedo()
    {
      if (!EnableRedo)
      {
        return;
      }
      var old = myRedoStack.Pop();
      // UndoUnit.Undo reverses whatever the unit last did, so calling it on a unit that was
      // already undone reapplies its changes.
      old.Undo();
      myUndoStack.Push(old);
    }

    protected override void AddUndoUnit(UndoEngine.UndoUnit unit)
    {
      if (EnableUndoRedo)
      {
        myUndoStack.Push(unit);
      }
    }
  }
}
