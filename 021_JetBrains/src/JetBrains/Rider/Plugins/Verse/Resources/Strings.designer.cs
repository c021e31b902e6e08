using System;
using System.Diagnostics;
using System.ComponentModel;
using JetBrains.Lifetimes;
using JetBrains.Application.I18n;
using JetBrains.Application.I18n.Plurals;

namespace JetBrains.Rider.Plugins.Verse.Resources
{
  /// <summary>
  ///   Represents a type-safe access to the Localized strings from the 'eng' locale.
  /// </summary>
  [DebuggerNonUserCode]
  public static class Strings
  {
    private static readonly JetBrains.Util.ILogger ourLog = JetBrains.Util.Logging.Logger.GetLogger("JetBrains.Rider.Plugins.Verse.Resources.Strings");

    private static System.Lazy<JetResourceManager>? ourResourceManager;

    /// <summary>
    /// This is an internal member and should not be used by third-party code.
    /// It is <see cref="T:System.ComponentModel.EditorBrowsableAttribute" />(EditorBrowsableState.Advanced).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static JetResourceManager ResourceManager {
      get {
        var resourceManager = ourResourceManager;
        return resourceManager == null ? ErrorJetResourceManager.Instance : resourceManager.Value;
      }
    }

    static Strings()
    {
      JetBrains.Application.I18n.CultureContextComponent.Instance.Change.Advise(JetBrains.Lifetimes.Lifetime.Eternal, args =>
      {
        var cultureContextComponent = args.HasNew ? args.New : null;
        if (cultureContextComponent == null)
        {
          Strings.ourResourceManager = (System.Lazy<JetBrains.Application.I18n.JetResourceManager>) null;
        }
        else
        {
          Strings.ourResourceManager = new System.Lazy<JetBrains.Application.I18n.JetResourceManager>((System.Func<JetBrains.Application.I18n.JetResourceManager>) (() => cultureContextComponent.CreateResourceManager("JetBrains.Rider.Plugins.Verse.Resources.Strings", typeof (Strings).Assembly)));
        }
      });
    }

    /// <summary>
    /// Provides translated words and/or phrases for a given number.
    /// In some languages, a phrase selected by a given number can be combined dynamically, adding auxiliary words at the beginning or at the end of the phrase.
    /// Language-specific words can also be placed in the middle of such phrases to combine them together in a valid way.
    /// </summary>
    public static string Choice(string format, params object?[]? args) => (ResourceManager.ChoiceFormatter is ChoiceFormatter fmt) ? string.Format((IFormatProvider) fmt, format, args) : "???";
  }
}
