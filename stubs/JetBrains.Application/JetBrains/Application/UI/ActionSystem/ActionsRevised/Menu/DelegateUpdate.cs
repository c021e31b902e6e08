// Stands in for the host platform's next update in an action's chain.

namespace JetBrains.Application.UI.ActionSystem.ActionsRevised.Menu;

public delegate bool DelegateUpdate();
