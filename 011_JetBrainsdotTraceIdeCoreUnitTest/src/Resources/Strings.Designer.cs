namespace JetBrains.dotTrace.Ide.Core.UnitTesting.Resources
{
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Reflection;
  using System.ComponentModel;
  using JetBrains.Annotations;
  using JetBrains.Application;
  using JetBrains.Application.I18n;
  using JetBrains.Application.I18n.Plurals;
  using JetBrains.Lifetimes;
  using JetBrains.Util;
  using JetBrains.Util.Logging;
  using JetBrains.DataFlow;
  
  [DebuggerNonUserCode]
  public static class Strings
  {
    private static readonly ILogger ourLog = Logger.GetLogger(@"JetBrains.dotTrace.Ide.Core.UnitTesting.Resources.Strings");
    
    private static System.Lazy<JetResourceManager> ourResourceManager = null;

    static Strings()
    {
      CultureContextComponent.Instance.Change.Advise(Lifetime.Eternal, args =>
      {
        CultureContextComponent instance = args.HasNew ? args.New : null;
        if(instance != null)
        	ourResourceManager = new System.Lazy<JetResourceManager>(() => instance.CreateResourceManager(@"JetBrains.dotTrace.Ide.Core.UnitTesting.Resources.Strings", typeof(Strings).Assembly));
        else
        	ourResourceManager = null;
      });
    }
    
    /// <summary>
    /// Gets the internal resource manager. 
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static JetResourceManager ResourceManager
    {
      get 
      {
        var resourceManager = ourResourceManager;
        return resourceManager == null ? ErrorJetResourceManager.Instance : resourceManager.Value;
      }
    }
    
    public static string Choice(string format, params object[] args)
    {
      ChoiceFormatter choiceFormatter = ResourceManager.ChoiceFormatter;
      return choiceFormatter == null ? @"???" : string.Format(choiceFormatter, format, args);
    }
    
    public static string InAllTargetFrameworksActionText => ResourceManager.GetString(@"InAllTargetFrameworksActionText", null);
    
    public static string ProfileAllTestsActionText => ResourceManager.GetString(@"ProfileAllTestsActionText", null);
    
    public static string ProfileAllTestsFromCurrentSessionActionText => ResourceManager.GetString(@"ProfileAllTestsFromCurrentSessionActionText", null);
    
    public static string ProfileAllTestsFromSolutionActionText => ResourceManager.GetString(@"ProfileAllTestsFromSolutionActionText", null);
    
    public static string ProfileUnItTestsActionGroupDescription => ResourceManager.GetString(@"ProfileUnItTestsActionGroupDescription", null);
    
    public static string ProfileUnItTestsActionGroupText => ResourceManager.GetString(@"ProfileUnItTestsActionGroupText", null);
    
    public static string ProfileUnitTestsActionText => ResourceManager.GetString(@"ProfileUnitTestsActionText", null);
    
    public static string Tests_Profile_ActionText => ResourceManager.GetString(@"Tests_Profile_ActionText", null);
    
    public static string Tests_Profile_ShortText => ResourceManager.GetString(@"Tests_Profile_ShortText", null);
    
    public static string Tests_RuntimeNotSupported => ResourceManager.GetString(@"Tests_RuntimeNotSupported", null);
    
    public static string Tests_Configurator_WindowTitle => ResourceManager.GetString(@"Tests_Configurator_WindowTitle", null);
  }
}
