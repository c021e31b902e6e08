/*
 * Holds one object in memory: SetData replaces it and GetData returns whatever was stored last.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Commands
{
  public class JetClipboard
  {
    private object myInternalObject;

    public object GetData()
    {
      return myInternalObject;
    }

    public void SetData(object data)
    {
      myInternalObject = data;
    }
  }
}
