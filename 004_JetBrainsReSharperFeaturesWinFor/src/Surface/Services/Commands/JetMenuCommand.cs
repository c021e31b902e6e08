/*
 * A menu command whose Enabled state comes from a callback on every read until something assigns
 * Enabled; after that the assigned value is returned and the callback is no longer asked.
 */
using System;
using System.ComponentModel.Design;
using JetBrains.Annotations;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands
{
  internal class JetMenuCommand : MenuCommand
  {
    [NotNull] private readonly Func<bool> myEnabledHandler;
    [CanBeNull] private bool? myForceEnabled;

    public JetMenuCommand(EventHandler commandHandler, [NotNull] Func<bool> enabledHandler, CommandID command)
      : base(commandHandler, command)
    {
      myEnabledHandler = enabledHandler;
    }

    public override bool Enabled
    {
      get
      {
        if (myForceEnabled.HasValue)
        {
          return myForceEnabled.Value;
        }
        return myEnabledHandler();
      }
      set => myForceEnabled = value;
    }
  }
}
