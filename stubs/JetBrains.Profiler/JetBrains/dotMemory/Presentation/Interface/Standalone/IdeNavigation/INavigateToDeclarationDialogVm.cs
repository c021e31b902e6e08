// Stands in for the memory profiler's dialog that navigates to a declaration in the IDE.
namespace JetBrains.dotMemory.Presentation.Interface.Standalone.IdeNavigation;

public interface INavigateToDeclarationDialogVm : JetBrains.dotMemory.Presentation.Interface.Common.Dialogs.IDialogVm
{
}
