// Stands in for the host platform's factory of the licence dialogs' controls and windows in some UI toolkit.
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.UI.UIAutomation;
using JetBrains.UI.Common.Controls;
using JetBrains.UI.License2.Common;
using JetBrains.UI.License2.Common.States;
using JetBrains.UI.License2.ConsentOptions;
using JetBrains.UI.License2.EAP;
using JetBrains.UI.License2.JBAccount;
using JetBrains.UI.License2.ManageWindow;
using JetBrains.Util;

namespace JetBrains.UI.License2;

public interface ILicenseDialogImplementationFactory
{
  IButtonState CreateButtonState(ILogger logger);
  ITextBoxState CreateTextBoxState(ILogger logger);
  ITextBlockState CreateTextBlockState(ILogger logger);
  ControlWrapper CreateAcceptDocumentControl(AcceptDocumentControlModel dataContext);
  ControlWrapper CreateLicenseInformationControl(LicenseInformationControlModel dataContext);
  ControlWrapper CreateConsentOptionsControl(ConsentOptionsControlModel dataContext);
  ControlWrapper CreateSelectRegionControl(SelectRegionControlModel dataContext);
  ControlWrapper CreateManageJBAccountControl(JBAccountViewModel dataContext);
  ControlWrapper CreateManageControl(ManagedItemsViewModel dataContext, LicenseDataTemplates dataTemplate);
  ControlWrapper CreateStartEapControl(StartEapViewModel dataContext);
  IWindowProxy CreateManageJBAccountWindow(JBAccountViewModel dataContext);
  IWindowProxy CreateManageWindow(ManagedItemsViewModel dataContext, LicenseDataTemplates dataTemplate);
  IWindowProxy CreateUserContactsWindow(UserContactsWindowModel dataContext);
  IWindowProxy CreateLicenseInformationWindow(IControlWithSlidingContentModel dataContext);
  IWindowProxy CreateLicenseConflictWindow(Conflict.LicenseConflictViewModel dataContext);
  IWindowProxy GetWindowProxy(object obj);
  IMainWindowProxy GetMainWindowProxy(IMainWindow mainWindow);
  IControlWithSlidingContentModel CreateControlWithSlidingContentModel(ILogger logger);
}
