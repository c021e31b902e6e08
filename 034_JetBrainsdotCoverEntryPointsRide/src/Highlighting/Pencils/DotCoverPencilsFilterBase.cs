/*
 * Maps one on/off pencil toggle onto two application-wide coverage settings, the
 * highlighting-enabled flag and the highlighting mode stored as a string. Subclasses decide how
 * the pair turns into the toggle value and back, through FromHighlightingSettings and
 * ToHighlightingSettings. The base class reads, writes, copies and resets both keys together. It
 * raises Changed whenever either key changes, and it fires the injected signal after a write that
 * leaves highlighting enabled.
 */
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.dotCover.Model.Interface.Highlighting;
using JetBrains.dotCover.Model.Settings;
using JetBrains.ReSharper.Feature.Services.Pencils.Filters;

namespace JetBrains.dotCover.EntryPoints.Rider.Backend.Highlighting.Pencils
{
  [UsedImplicitly]
  internal abstract class DotCoverPencilsFilterBase : PencilsFilterBase, ICustomPencilsFilter
  {
    /// <summary>
    /// Signal owned by the caller and fired by SetValue after an enabling write; the provider
    /// passes a grouping event's incoming signal here.
    /// </summary>
    private readonly ISimpleSignal myTryToSetValue;

    /// <summary>
    /// The toggle changes whenever either of the two highlighting settings changes.
    /// </summary>
    protected DotCoverPencilsFilterBase(Lifetime lifetime, string id, string presentableText, IProperty<bool> isVisible, bool isEnabledByDefault,
      ISettingsStore settingsStore, ISimpleSignal tryToSetValue)
      : base(id, presentableText, isVisible, isEnabledByDefault)
    {
      myTryToSetValue = tryToSetValue;
      // Changed must be created before the two subscriptions below, because the method group
      // Changed.Fire is bound when each subscription is made and would fail on a null Changed.
      Changed = new SimpleSignal(id + ".Changed");
      var store = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      // Both subscriptions end with the lifetime, so Changed stops firing once it terminates.
      store.GetValueProperty(lifetime, EditorSettingsKey.HighlightingEnabledExpression).Change.Advise_NoAcknowledgement(lifetime, Changed.Fire);
      store.GetValueProperty(lifetime, EditorSettingsKey.HighlightingModeStringExpression).Change.Advise_NoAcknowledgement(lifetime, Changed.Fire);
    }

    public ISimpleSignal Changed { get; }
    public override string Kind => null;

    public bool GetValue(IContextBoundSettingsStore source)
    {
      var (highlightingEnabled, highlightingMode) = GetHighlightingValue(source);
      return FromHighlightingSettings(highlightingEnabled, highlightingMode);
    }

    public void SetValue(bool value, IContextBoundSettingsStore dest, IContextBoundSettingsStore oldValuesSource)
    {
      // The subclass gets the old values source so it can build the new pair from values already
      // stored, not only from the toggle.
      var (highlightingEnabled, highlightingMode) = ToHighlightingSettings(value, oldValuesSource);

      SetHighlightingValue(dest, highlightingEnabled, highlightingMode);
      // Only enabling fires the signal; a write that turns highlighting off is stored without
      // notifying anyone.
      if (highlightingEnabled)
        myTryToSetValue.Fire();
    }

    public void CopyValue(IContextBoundSettingsStore source, IContextBoundSettingsStore dest)
    {
      var (highlightingEnabled, highlightingMode) = GetHighlightingValue(source);
      SetHighlightingValue(dest, highlightingEnabled, highlightingMode);
    }

    /// <summary>
    /// Both keys are reset together so the flag and the mode return to their defaults as a pair.
    /// </summary>
    public void ResetValue(IContextBoundSettingsStore dest)
    {
      dest.ResetValue(EditorSettingsKey.HighlightingEnabledExpression);
      dest.ResetValue(EditorSettingsKey.HighlightingModeStringExpression);
    }

    protected abstract bool FromHighlightingSettings(bool highlightingEnable, HighlightingMode highlightingMode);
    protected abstract (bool highlightingEnabled, HighlightingMode highlightingMode) ToHighlightingSettings(bool value, IContextBoundSettingsStore oldValuesSource);

    /// <summary>
    /// The mode is stored as a string, so it is read back through the serializer's
    /// parse-or-default; SetHighlightingValue below writes the matching serialized form.
    /// </summary>
    protected static (bool highlightingEnabled, HighlightingMode highlightingMode) GetHighlightingValue(IContextBoundSettingsStore store)
      => (store.GetValue(EditorSettingsKey.HighlightingEnabledExpression),
        HighlightingModeSerializer.ParseOrGetDefault(store.GetValue(EditorSettingsKey.HighlightingModeStringExpression)));

    protected static void SetHighlightingValue(IContextBoundSettingsStore store, bool enabled, HighlightingMode mode)
    {
      store.SetValue(EditorSettingsKey.HighlightingEnabledExpression, enabled);
      store.SetValue(EditorSettingsKey.HighlightingModeStringExpression, HighlightingModeSerializer.Serialize(mode));
    }
  }
}
