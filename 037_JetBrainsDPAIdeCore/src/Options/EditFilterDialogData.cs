using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.Options
{
  /// <summary>
  /// The four parts of a filter that the filtering page's edit dialog edits, in the order process, module, class
  /// (with its namespace) and method; "*" stands for any value of a part.
  /// </summary>
  public class EditFilterDialogData
  {
    public EditFilterDialogData(Lifetime lifetime)
    {
    }

    public IProperty<string> ProcessName { get; } = new Property<string>(nameof(ProcessName), "*");

    public IProperty<string> ModuleName { get; } = new Property<string>(nameof(ModuleName), "*");

    public IProperty<string> ClassName { get; } = new Property<string>(nameof(ClassName), "*");

    public IProperty<string> MethodName { get; } = new Property<string>(nameof(MethodName), "*");
  }
}
