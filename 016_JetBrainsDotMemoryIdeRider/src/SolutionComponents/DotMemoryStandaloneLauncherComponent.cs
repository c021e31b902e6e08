/*
 * Opens the workspace selected in the profiler process in the standalone dotMemory application,
 * which it finds through installed-products discovery. It takes the model from
 * DotMemoryRiderExternalProcessComponent and builds an "/open-workspace" argument from the
 * selected path.
 */
using System;
using JetBrains.Application.Install.Installable;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Diagnostics;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
    [SolutionComponent]
    public sealed class DotMemoryStandaloneLauncherComponent
    {
        private readonly InstalledProductsDiscoveryComponent myInstalledProductsDiscoveryComponent;
        private readonly DotMemoryRiderExternalProcessComponent myExternalProcessComponent;

        public DotMemoryStandaloneLauncherComponent(
            InstalledProductsDiscoveryComponent installedProductsDiscoveryComponent,
            DotMemoryRiderExternalProcessComponent externalProcessComponent)
        {
            myInstalledProductsDiscoveryComponent = installedProductsDiscoveryComponent;
            myExternalProcessComponent = externalProcessComponent;
        }
        
        private void OpenWorkspaceInStandalone()
        {
            // Read at use: the model is created with the profiler process, after this component.
            var model = myExternalProcessComponent.Model;
            // A missing or blank selected path means there is nothing to open, and the method
            // returns early.
            if (!model.SelectedWorkspacePath.HasValue()) return;
            
            var workspacePath = model.SelectedWorkspacePath.Value;
            
            if (String.IsNullOrWhiteSpace(workspacePath)) return;
            
            // The path is wrapped in quotes so that a path with spaces stays one argument.
            var arguments = $"/open-workspace:\"{workspacePath}\"";

            // Finds the installed dotMemory folder and appends the executable name without its
            // extension; ".exe" is added in the start call.
            var newExePath = myInstalledProductsDiscoveryComponent.GetInstalledHostFolder("dotMemory")?
                .Combine("dotMemory.UI.64");
            
            System.Diagnostics.Process.Start(newExePath + ".exe", arguments);
        }
    }
}
