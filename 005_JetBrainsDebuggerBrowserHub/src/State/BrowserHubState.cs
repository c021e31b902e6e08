using JetBrains.Collections.Viewable;
using JetBrains.Debugger.BrowserHub.Model;

namespace JetBrains.Debugger.BrowserHub.State;

/// <summary>The browsers the hub is attached to; a debugger worker's attach request is looked up here.</summary>
public class BrowserHubState
{
    public IViewableList<BrowserInstance> ConnectedBrowsers { get; } = new ViewableList<BrowserInstance>();
}
