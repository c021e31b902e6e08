/*
 * Routes data-rule requests for controls to providers registered per enclosing control id. A
 * request carrying a BeControlConstant or BeControlTimestampModel is matched by its
 * EnclosingControlId, and the provider registered for that id is called with the inner ControlId;
 * any other request yields no rules. Registrations live in one shared dictionary and are added and
 * removed by lifetime brackets.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.DataContext;
using JetBrains.DotTrace.Ide.Rider.ShellComponents;
using JetBrains.DotTrace.Ide.Rider.SnapshotComponents.Local.Features;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Rider
{
    public abstract class RiderBeControlsDataRuleProvider
    {
        private static readonly ILogger ourLogger = Logging.Logger.GetLogger<SnapshotDataRulesProvider>();

        public IEnumerable<IDataRule> GetDataRules(RdDataConstant constant)
        {
            ourLogger.Trace($"{nameof(GetDataRules)} constant: {constant}");
            // Only control constants with a non-null, registered enclosing id reach a provider;
            // the null check must come first because dictionary lookup throws on a null key.
            if (constant is (BeControlConstant beControlConstant)
                && beControlConstant.EnclosingControlId != null
                && myEnclosingControlToDataRuleProvider.TryGetValue(beControlConstant.EnclosingControlId, out GetDataRules provider))
            {
                ourLogger.Trace($"{nameof(GetDataRules)} for id: {beControlConstant.ControlId}");
                return provider(beControlConstant.ControlId);
            }
            return Enumerable.Empty<IDataRule>();
        }

        /// <summary>
        /// Same routing as the constant overload, applied to action timestamps instead of data
        /// constants.
        /// </summary>
        public IEnumerable<IDataRule> GetDataRules(ActionTimestampModel timestampModel)
        {
            ourLogger.Trace($"{nameof(GetDataRules)} constant: {timestampModel}");
            if (timestampModel is BeControlTimestampModel beControlConstant
                    && beControlConstant.EnclosingControlId != null
                    && myEnclosingControlToDataRuleProvider.TryGetValue(beControlConstant.EnclosingControlId, out GetDataRules provider))
            {
                ourLogger.Trace($"{nameof(GetDataRules)} for id: {beControlConstant.ControlId}");
                return provider(beControlConstant.ControlId);
            }
            return Enumerable.Empty<IDataRule>();
        }

        public void RegisterDataRuleProvider(Lifetime lifetime, string enclosingControlId, GetDataRules provider)
        {
            ourLogger.Trace($"{nameof(RegisterDataRuleProvider)}, enclosingId: {enclosingControlId},  provider: {provider}");
            lifetime.Bracket(() =>
                {
                    // Add throws if the same enclosing id is registered again before the earlier
                    // registration's lifetime ends.
                    myEnclosingControlToDataRuleProvider.Add(enclosingControlId, provider);
                },
                () =>
                {
                    // Removal is by id only, so it drops whatever provider is stored under that id
                    // at termination.
                    myEnclosingControlToDataRuleProvider.Remove(enclosingControlId);
                });
        }
        private readonly Dictionary<string, GetDataRules> myEnclosingControlToDataRuleProvider = new Dictionary<string, GetDataRules>();
    }
}
