/*
 * Sends one value through each model with a helper job, then checks in order that each arrived
 * intact on the far end of the socket: a bool, a number, texture info, a macro expansion text and
 * a path.
 */
using System.Linq;
using Host.Jobs;
using JetBrains.Debugger.Model.Plugins.Unity;
using JetBrains.Lifetimes;

public class ModelsTests
{
  [Fact]
  public void EachModelCarriesItsValueFromOneEndOfTheSocketToTheOther()
  {
    using var definition = new LifetimeDefinition();
    var arrived = ModelsJob.Exchange(definition.Lifetime).Select(a => a.Arrived).ToList();

    Assert.Equal(true, arrived[0]);
    Assert.Equal(2, arrived[1]);
    var texture = Assert.IsType<UnityTextureInfo>(arrived[2]);
    Assert.Equal(new[] { 0xFF0000, 0x00FF00 }, texture.Pixels);
    Assert.Equal((2, 1, 64, 32, "RGBA32", "checker"), (texture.Width, texture.Height, texture.OriginalWidth, texture.OriginalHeight, texture.GraphicsTextureFormat, texture.TextureName));
    Assert.Contains("float4(0, 0, 0, 1) in shader.hlsl", (string) arrived[3]!);
    Assert.Equal("/opt/godot/godot", arrived[4]);
  }
}
