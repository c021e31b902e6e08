/*
 * Environment component describing the licensed entity "dotMemory", shown as "Rider DM", with its
 * versions taken from GlobalDefines. It declares no signatures, license servers or account
 * options. Evaluation, UserLicense, PurchaseUrl and ProductCode have no initialiser and keep their
 * defaults.
 */
using System;
using System.Collections.Generic;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment;
using JetBrains.Application.Environment.LicenseCheck;
using JetBrains.Application.License2;
using JetBrains.Util;

namespace JetBrains.Profilers.Startup;

[EnvironmentComponent]
public class RiderDmLicenseEntity : ILicensedEntity, IZoneLicenseChecker
{
  public IEnumerable<string> Signatures { get; } = EmptyList<string>.Instance;
  public string TechnicalName { get; } = "dotMemory";
  public string PresentableName { get; } = "Rider DM";
  public Version EntityVersion { get; } = GlobalDefines.ProductVersion;
  public string EntityMarketingVersionString { get; } = GlobalDefines.FullMarketingVersionString;

  public ISupportsEvaluation Evaluation { get; }
  public ISupportsUserLicense UserLicense { get; }
  /// <summary>
  /// Iterator bodies holding only yield break return empty sequences, not null.
  /// </summary>
  public IEnumerable<ISupportsLicenseServer> LicenseServer { get { yield break; } }
  public IEnumerable<ISupportsJetBrainsAccount> JetBrainsAccount { get { yield break; } }
  public string PurchaseUrl { get; }
  public string ProductCode { get; }
}
