/*
 * Wraps a Roslyn diagnostic for one project and target framework. Present turns it into a protocol
 * model that includes the custom severity currently configured for its id. Equals and GetHashCode
 * compare only the diagnostic id, project and target framework through a private record, so the
 * settings service and the rest of the diagnostic play no part in equality.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References;
using JetBrains.Rider.Model;
using JetBrains.Roslyn.Common.Models;
using JetBrains.Roslyn.Host.Core.Analyzers;
using JetBrains.Roslyn.Host.Core.Severity;
using JetBrains.Roslyn.Host.Integration.Settings;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.Rider.Roslyn.Host.SolutionExplorer;

public sealed class RoslynAnalyzerDiagnosticDescriptor : IRoslynAnalyzerDiagnosticDescriptor
{
    private RoslynSettingsService mySettingsService;
    private RoslynDiagnostic myDiagnostic;
    /// <summary>
    /// Built once in the constructor from the id, project and framework. It is the only state that
    /// Equals and GetHashCode read.
    /// </summary>
    private readonly Key myKey;

    public RoslynAnalyzerDiagnosticDescriptor(RoslynSettingsService settingsService, RoslynDiagnostic diagnostic, IProject project, TargetFrameworkId targetFrameworkId)
    {
        mySettingsService = settingsService;
        myDiagnostic = diagnostic;
        myKey = new Key(myDiagnostic.Descriptor.DiagnosticDescriptorId, project, targetFrameworkId);
    }

    /// <summary>
    /// Asks the settings service for the custom severity on every call, so each presentation shows
    /// the settings as they are at that moment.
    /// </summary>
    public RdRoslynAnalyzerDiagnosticDescriptor Present(RdProjectModelItemLocation location)
    {
        var des = myDiagnostic.Descriptor;
        var rdRoslynCustomSeveritySetting = mySettingsService.GetCustomSeverity(des.DiagnosticDescriptorId).ToProtocol();
        return new RdRoslynAnalyzerDiagnosticDescriptor(des.Title, des.Description, des.HelpLinkUrl, 
          rdRoslynCustomSeveritySetting, des.DefaultSeverity, des.DiagnosticDescriptorId, location);
    }

    public string DiagnosticId => myDiagnostic.Descriptor.DiagnosticDescriptorId;

    public override int GetHashCode()
    {
        return myKey.GetHashCode();
    }

    /// <summary>
    /// Expects a non-null argument. The public Equals only calls it after its null and exact-type
    /// checks.
    /// </summary>
    bool Equals(RoslynAnalyzerDiagnosticDescriptor other)
    {
        return myKey.Equals(other.myKey);
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((RoslynAnalyzerDiagnosticDescriptor) obj);
    }

    /// <summary>
    /// Record equality compares these three properties with their own Equals, and the generated
    /// hash code combines the same three.
    /// </summary>
    private record Key
    {
        public Key([UsedImplicitly] string DiagnosticId, [UsedImplicitly] IProject Project, [UsedImplicitly] TargetFrameworkId TargetFrameworkId)
        {
            this.DiagnosticId = DiagnosticId;
            this.Project = Project;
            this.TargetFrameworkId = TargetFrameworkId;
        }

        public new string DiagnosticId { get; init; }
        public new IProject Project { get; init; }
        public new TargetFrameworkId TargetFrameworkId { get; init; }

    }
}
