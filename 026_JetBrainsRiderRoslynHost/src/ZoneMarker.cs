/*
 * Marks this namespace as a zone and lists the zones it requires, covering the Rider backend and
 * feature environments, the project model, Roslyn host support, the PSI feature implementation,
 * solution hosting and the Rd framework. Components declared in this namespace and its child
 * namespaces load only when all of these zones are active.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model;

namespace JetBrains.Rider.Roslyn.Host
{
   [ZoneMarker]
   public class ZoneMarker: IRequire<JetBrains.Rider.Backend.Env.IRiderBackendFeatureZone>, IRequire<JetBrains.Rider.Backend.Env.IRiderBackendFeatureEnvironmentZone>  , 
    IRequire<JetBrains.Rider.Backend.Env.IRiderFeatureZone>, IRequire<JetBrains.Rider.Backend.Product.IRiderProductEnvironmentZone>, 
          IRequire<JetBrains.ProjectModel.IProjectModelZone> , IRequire<JetBrains.Roslyn.Host.IRoslynHostSupportZone>,  IRequire<JetBrains.ReSharper.Resources.Shell.PsiFeaturesImplZone>,  IRequire<JetBrains.ProjectModel.ProjectsHost.SolutionHost.IHostSolutionZone> , IRequire<JetBrains.Platform.RdFramework.IRdFrameworkZone>   
   {
   }
}
