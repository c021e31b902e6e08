/*
 * Reaches a designer model's test model through an extension method.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  public static class TestWinFormsDesignModelEx
  {
    public static TestWinFormsDesignModel GetTestWinFormsDesignModel(this DesignerModel model) => model.TestModel;
  }
}
