// Stands in for the IDE's UI model of a search box.
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.Rider.Model.UIAutomation;

public class BeSearchBox : BeControl
{
  public BeSearchBox(Place place = Place.Default) => Place = place;

  public Place Place { get; }

  public IViewableProperty<string> Text { get; } = new ViewableProperty<string>(string.Empty);

  public Signal<Unit> Focus { get; } = new();
}
