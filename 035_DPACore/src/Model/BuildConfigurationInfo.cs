/*
 * Pairs a build configuration identifier with a name in a record struct that has value equality.
 */
using JetBrains.Util;
using DPA.Core.Model.Id;

namespace DPA.Core.Model
{
    public record struct BuildConfigurationInfo(BuildConfigurationId Identity, string Name);
}
