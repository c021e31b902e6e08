// Stands in for the host platform's next execution in an action's chain.

namespace JetBrains.Application.UI.ActionsRevised.Menu;

public delegate void DelegateExecute();
