// Stands in for the IDE's host of dialogs shown by the frontend.
using System;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.IDE.UI;

public interface IDialogHost
{
  void Show(Func<Lifetime, BeControl> createDialog);
}
