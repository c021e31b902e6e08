// Stands in for the host platform's licensed entity: a product part and the ways it can be licensed.
using System;
using System.Collections.Generic;

namespace JetBrains.Application.License2;

public interface ILicensedEntity
{
  IEnumerable<string> Signatures { get; }
  string TechnicalName { get; }
  string PresentableName { get; }
  Version EntityVersion { get; }
  string EntityMarketingVersionString { get; }
  ISupportsEvaluation Evaluation { get; }
  ISupportsUserLicense UserLicense { get; }
  IEnumerable<ISupportsLicenseServer> LicenseServer { get; }
  IEnumerable<ISupportsJetBrainsAccount> JetBrainsAccount { get; }
  string PurchaseUrl { get; }
  string ProductCode { get; }
}
