/*
 * Publishes the scope's processing state on the main thread. Processing is reported as Ready while
 * the application-wide show-processing setting is off, and updates are delayed by 200
 * milliseconds.
 */
using System;
using DPA.Core.Processing;
using DPA.Core.Settings;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.DpaPresentationScope
{
  /// <summary>
  /// Interplugin service class.
  /// </summary>
  [UsedImplicitly]
  public class PresentingProcessingStateProvider
  {
    public PresentingProcessingStateProvider(ScopeProcessingState scopeProcessingState, [NotNull] ISettingsStore settingsStore, Lifetime lifetime)
    {
      var isShowProcessingProperty = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide).GetValueProperty(lifetime, DpaSettings.IsShowProcessingEnabledExpr);

      // Example: the state Processing with the setting false yields Ready. With the setting true,
      // or for any other state, the state passes through unchanged.
      ProcessingState = scopeProcessingState.State.SwitchToMainThread(false)
        .Combine(
          isShowProcessingProperty.ToDataProvider(),
          (state, isShowProcessing) => state == global::DPA.Core.Processing.ProcessingState.Processing && !isShowProcessing ? global::DPA.Core.Processing.ProcessingState.Ready : state)
        .DeferUpdate(TimeSpan.FromMilliseconds(200));
    }

    public IDataProvider<ProcessingState> ProcessingState { get; }
  }
}
