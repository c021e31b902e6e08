using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// Reports the designer's state to the IDE, and tells the window once a load succeeded.
  /// </summary>
  public class JetDesignerStateService
  {
    private readonly IViewableProperty<ExternalDesignerState> myState;

    public JetDesignerStateService(IViewableProperty<ExternalDesignerState> state, string[] thirdPartyAssemblies, ThirdPartyControlsDetector detector)
    {
      myState = state;
      ThirdPartyAssemblies = thirdPartyAssemblies;
      Detector = detector;
    }

    /// <summary>The control libraries the IDE found in the project.</summary>
    public string[] ThirdPartyAssemblies { get; }

    /// <summary>The control libraries this process has loaded.</summary>
    public ThirdPartyControlsDetector Detector { get; }

    public IViewableProperty<bool> IsLoaded { get; } = new ViewableProperty<bool>(false);

    public void StateChanged(ExternalDesignerState state)
    {
      myState.Value = state;
      if (state == ExternalDesignerState.LoadedSuccessful)
        IsLoaded.Value = true;
    }
  }
}
