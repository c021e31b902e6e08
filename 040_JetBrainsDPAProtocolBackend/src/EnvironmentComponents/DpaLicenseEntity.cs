/*
 * Describes the DPA protocol backend as a licensed environment component. Its names, version and
 * marketing version string are fixed in the constructor. It lists no signatures, and its
 * license-server and account sequences are always empty.
 */
using System;
using System.Collections.Generic;
using JetBrains.Application.BuildScript;
using JetBrains.Application.Environment;
using JetBrains.Application.Environment.LicenseCheck;
using JetBrains.Application.License2;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Backend.EnvironmentComponents
{
    [EnvironmentComponent]
    public class DpaLicenseEntity : ILicensedEntity, IZoneLicenseChecker
    {
        public DpaLicenseEntity()
        {
            Signatures = EmptyList<string>.Instance;
            TechnicalName = "JetBrains.DPA.Protocol.Backend";
            // The presentable name is the same string as the technical name.
            PresentableName = TechnicalName;
            // The entity version is derived from the global semantic version, while the marketing
            // string is taken as is.
            EntityVersion = GlobalDefines.SemanticVersion.ToVersion4Lossy();
            EntityMarketingVersionString = GlobalDefines.FullMarketingVersionString;
        }

        public IEnumerable<string> Signatures { get; }
        public string TechnicalName { get; }
        public string PresentableName { get; }
        public Version EntityVersion { get; }
        public string EntityMarketingVersionString { get; }
        public ISupportsEvaluation Evaluation { get; }
        public ISupportsUserLicense UserLicense { get; }

        public IEnumerable<ISupportsLicenseServer> LicenseServer
        {
            get { yield break; }
        }

        public IEnumerable<ISupportsJetBrainsAccount> JetBrainsAccount
        {
            get { yield break; }
        }

        public string PurchaseUrl { get; }
        public string ProductCode { get; }
    }
}
