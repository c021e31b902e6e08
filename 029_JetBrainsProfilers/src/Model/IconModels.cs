using System.Collections.Generic;

namespace JetBrains.Rider.Model
{
  /// <summary>The icon kinds the UI process's icon host sends to the IDE, which draws them.</summary>
  public sealed record RgbaColor(byte R, byte G, byte B, byte A);
  public sealed record ColorIconModel(RgbaColor Color) : IconModel;
  public sealed record ToolWindowLocationIconModel(string ToolWindowId) : IconModel;
  public sealed record ShellIconModel(string ExtensionWithDot) : IconModel;
  public sealed record CompositionIconModel(List<IconModel> Parts, List<int> OffsetsX, List<int> OffsetsY) : IconModel;
  public sealed record ImageSourceIconModel(string IconPack, string IconName) : IconModel;
  public sealed record RotatedIconModel(IconModel Icon) : IconModel;
}
