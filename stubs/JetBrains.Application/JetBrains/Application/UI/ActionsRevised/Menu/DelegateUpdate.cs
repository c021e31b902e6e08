// Stands in for the host platform's next update in an action's chain.

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public delegate bool DelegateUpdate();
