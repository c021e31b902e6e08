/*
 * Identifies a resource by its strong type name and id and carries the resource object. Equality
 * and hashing cover all three fields. Empty is the default value, with every field null, and
 * callers use it to mean that no project resource was chosen.
 */
using JetBrains.Annotations;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources
{
  public readonly struct ProjectResource
  {
    public ProjectResource(string strongTypeName, string id, object resource)
    {
      StrongTypeName = strongTypeName;
      ID = id;
      Resource = resource;
    }

    public string StrongTypeName { get; }
    public string ID { get; }
    public object Resource { get; }
    
    public static bool operator ==(ProjectResource x, ProjectResource y) {
      return x.Equals(y);
    }
  
    public static bool operator !=(ProjectResource x, ProjectResource y) {
      return !x.Equals(y);
    }

    bool Equals(ProjectResource other)
    {
      // The resource objects are compared with the two-argument object.Equals, so two nulls are
      // equal and otherwise the resource's own Equals decides.
      return string.Equals(StrongTypeName, other.StrongTypeName) && string.Equals(ID, other.ID) && Equals(Resource, other.Resource);
    }

    public override bool Equals(object? obj)
    {
      if (obj is ProjectResource r) 
        return this.Equals(r);

      return false;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Null fields count as 0, and each field is folded in with the factor 397, so the hash
        // agrees with Equals. For Empty, the result is 0.
        var hashCode = (StrongTypeName != null ? StrongTypeName.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (ID != null ? ID.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (Resource != null ? Resource.GetHashCode() : 0);
        return hashCode;
      }
    }

    public static ProjectResource Empty = new ();
  }
}
