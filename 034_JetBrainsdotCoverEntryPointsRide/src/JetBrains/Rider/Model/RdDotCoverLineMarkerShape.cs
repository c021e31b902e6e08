// The shape of a coverage line marker in the frontend's gutter.
namespace JetBrains.Rider.Model
{
  public enum RdDotCoverLineMarkerShape
  {
    Rectangle,
    Circle,
    Triangle
  }
}
