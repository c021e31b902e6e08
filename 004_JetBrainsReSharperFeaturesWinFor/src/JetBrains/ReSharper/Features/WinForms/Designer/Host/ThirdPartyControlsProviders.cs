/*
 * Holds five control vendor names as string constants and gathers the same five, in declaration
 * order, in the Names array.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.Host
{
  internal static class ThirdPartyControlsProviders
  {
    public const string Telerik     = "Telerik";
    public const string DevExpress  = "DevExpress";
    public const string Syncfusion  = "Syncfusion";
    public const string Grapecity   = "Grapecity";
    public const string Infragistics   = "Infragistics";

    public static readonly string[] Names =
    [
      Telerik, DevExpress, Syncfusion, Grapecity, Infragistics
    ];
  }
}
