/*
 * Turns on the IDpaZone and IDotCommonIdeZone zones through a zone activator, and declares through
 * a zone marker that the Rider backend feature environment zone is required.
 */
using DPA.Core;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.DataContext;
using JetBrains.Application.Environment;
using JetBrains.Application.Threading;
using JetBrains.Common.Ide.Core.SolutionComponents;
using JetBrains.DPA.Ide.RiderActivator.Install;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.Rider.Backend.Env;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.RiderActivator.Activators;

/// <summary>
/// The class has no body, because the two IActivate interfaces it implements are what state which
/// zones it activates.
/// </summary>
[ZoneActivator]
public class Activator : IActivate<IDpaZone>, IActivate<IDotCommonIdeZone>
{
}

#region zone implications and markers

[ZoneMarker]
public class ZoneMarker : IRequire<IRiderBackendFeatureEnvironmentZone>;

#endregion
