/*
 * Supplies an ILicenseDialogImplementationFactory shell component in which every member throws
 * NotImplementedException. None of the license buttons, text states, controls or windows named by
 * the interface are ever built here. The class holds no state and needs no call order; a caller
 * that reaches any method gets the exception instead of a ControlWrapper, IWindowProxy or state
 * object.
 */
using System;
using JetBrains.Application;
using JetBrains.Application.StdApplicationUI;
using JetBrains.Application.UI.UIAutomation;
using JetBrains.UI.Common.Controls;
using JetBrains.UI.License2;
using JetBrains.UI.License2.Common;
using JetBrains.UI.License2.Common.States;
using JetBrains.UI.License2.ConsentOptions;
using JetBrains.UI.License2.EAP;
using JetBrains.UI.License2.JBAccount;
using JetBrains.UI.License2.ManageWindow;
using JetBrains.Util;

namespace JetBrains.Profilers.Components;

/// <summary>
/// The ShellComponent attribute lets the shell container create this class and hand it out where an
/// ILicenseDialogImplementationFactory is requested. It declares no constructor, so it depends on
/// no other components.
/// </summary>
[ShellComponent]
public class DummyLicenseDialogImplementationFactory : ILicenseDialogImplementationFactory
{
  /// <summary>
  /// The three state factories throw before the logger is read, so passing a null logger changes
  /// nothing.
  /// </summary>
  public IButtonState CreateButtonState(ILogger logger)
  {
    throw new NotImplementedException();
  }

  public ITextBoxState CreateTextBoxState(ILogger logger)
  {
    throw new NotImplementedException();
  }

  public ITextBlockState CreateTextBlockState(ILogger logger)
  {
    throw new NotImplementedException();
  }

  public ControlWrapper CreateAcceptDocumentControl(AcceptDocumentControlModel dataContext)
  {
    throw new NotImplementedException();
  }

  public ControlWrapper CreateLicenseInformationControl(LicenseInformationControlModel dataContext)
  {
    throw new NotImplementedException();
  }

  public ControlWrapper CreateConsentOptionsControl(ConsentOptionsControlModel dataContext)
  {
    throw new NotImplementedException();
  }

  public ControlWrapper CreateSelectRegionControl(SelectRegionControlModel dataContext)
  {
    throw new NotImplementedException();
  }

  public ControlWrapper CreateManageJBAccountControl(JBAccountViewModel dataContext)
  {
    throw new NotImplementedException();
  }

  /// <summary>
  /// The dataTemplate argument is never read; this call throws just as the window variant
  /// CreateManageWindow does.
  /// </summary>
  public ControlWrapper CreateManageControl(
    ManagedItemsViewModel dataContext,
    LicenseDataTemplates dataTemplate)
  {
    throw new NotImplementedException();
  }

  public ControlWrapper CreateStartEapControl(StartEapViewModel dataContext)
  {
    throw new NotImplementedException();
  }

  public IWindowProxy CreateManageJBAccountWindow(JBAccountViewModel dataContext)
  {
    throw new NotImplementedException();
  }

  public IWindowProxy CreateManageWindow(
    ManagedItemsViewModel dataContext,
    LicenseDataTemplates dataTemplate)
  {
    throw new NotImplementedException();
  }

  public IWindowProxy CreateUserContactsWindow(UserContactsWindowModel dataContext)
  {
    throw new NotImplementedException();
  }

  public IWindowProxy CreateLicenseInformationWindow(IControlWithSlidingContentModel dataContext)
  {
    throw new NotImplementedException();
  }

  public IWindowProxy CreateLicenseConflictWindow(JetBrains.UI.License2.Conflict.LicenseConflictViewModel dataContext)
  {
    throw new NotImplementedException();
  }

  /// <summary>
  /// GetWindowProxy and GetMainWindowProxy throw for any argument, null included, so no window can
  /// be wrapped through this factory.
  /// </summary>
  public IWindowProxy GetWindowProxy(object obj)
  {
    throw new NotImplementedException();
  }

  public IMainWindowProxy GetMainWindowProxy(IMainWindow mainWindow)
  {
    throw new NotImplementedException();
  }

  public IControlWithSlidingContentModel CreateControlWithSlidingContentModel(ILogger logger)
  {
    throw new NotImplementedException();
  }
}
