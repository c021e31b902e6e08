using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.I18n;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Resources
{
  ///<summary>
  /// Represents access to strings from resource file
  ///</summary>
  [DebuggerNonUserCode]
  public static class Strings
  {
    private static readonly ILogger ourLog = Util.Logging.Logger.GetLogger("JetBrains.DotTrace.Ide.Core.Common.Resources.Strings");

    private static Lazy<JetResourceManager> ourResourceManager;

    static Strings()
    {
        CultureContextComponent.Instance.Change.Advise(Lifetime.Eternal, args =>
        {
          var cultureContextComponent = args.HasNew ? args.New : null;
          if (cultureContextComponent != null)
          {
            ourResourceManager = new Lazy<JetResourceManager>(() => cultureContextComponent.CreateResourceManager("JetBrains.DotTrace.Ide.Core.Common.Resources.Strings", typeof(Strings).Assembly));
          }
          else
          {
            ourResourceManager = null;
          }
        });
    }

      [EditorBrowsable(EditorBrowsableState.Advanced)]
    [NotNull]
    public static JetResourceManager ResourceManager => ourResourceManager?.Value ?? ErrorJetResourceManager.Instance;

      /// <summary>
      /// Looks up a localized string similar to General.
      /// </summary>
      public static string GeneralOptionPageTitle => ResourceManager.GetString("GeneralOptionPageTitle");

      /// <summary>
      /// Looks up a localized string similar to When starting the profiler, show profiling settings..
      /// </summary>
      public static string ProfilingSettingsSettingDescription => ResourceManager.GetString("ProfilingSettingsSettingDescription");

      /// <summary>
      /// Looks up a localized string similar to Locate in Snapshot.
      /// </summary>
      public static string LocateInSnapshotAction_ActionText => ResourceManager.GetString("LocateInSnapshotAction_ActionText");

      /// <summary>
      /// Looks up a localized string similar to Open in Standalone.
      /// </summary>
      public static string Ide_OpenInStandalone_ActionText => ResourceManager.GetString("Ide_OpenInStandalone_ActionText");

      /// <summary>
      /// Looks up a localized string similar to No source code found.
      /// </summary>
      public static string Navigation_NoSourceCodeFound => ResourceManager.GetString("Navigation_NoSourceCodeFound");

      /// <summary>
      /// Looks up a localized string similar to More than one destination is found. Do you want to navigate to all found destinations?.
      /// </summary>
      public static string Navigation_MoreThanOneDestinationIsFound => ResourceManager.GetString("Navigation_MoreThanOneDestinationIsFound");

      /// <summary>
      /// Looks up a localized string similar to ReSharper is required for navigation from profiling results to sources..
      /// </summary>
      public static string Navigation_ReSharperIsRequired => ResourceManager.GetString("Navigation_ReSharperIsRequired");

      /// <summary>
      /// Looks up a localized string similar to Navigation is deactivated for abstract members or unit tests..
      /// </summary>
      public static string NavigationToSnapshot_CantNavigateToAbstract => ResourceManager.GetString("NavigationToSnapshot_CantNavigateToAbstract");

      /// <summary>
      /// Looks up a localized string similar to No active snapshot. Try to open preview or refresh window..
      /// </summary>
      public static string NavigationToSnapshot_NoActiveSnapshot => ResourceManager.GetString("NavigationToSnapshot_NoActiveSnapshot");

      /// <summary>
      /// Looks up a localized string similar to Nothing found..
      /// </summary>
      public static string NavigationToSnapshot_NothingFound => ResourceManager.GetString("NavigationToSnapshot_NothingFound");

      public static string Choice(string format, params object[] args)
      {
        var choiceFormatter = ResourceManager.ChoiceFormatter;
        if (choiceFormatter == null) return "???";
        return string.Format(choiceFormatter, format, args);
      }
  }
}
