/*
 * Declares RuntimeMetadataModel, a class that has no members.
 */
namespace DPA.Core.Model.Metadata
{
  public class RuntimeMetadataModel
  {
  }
}
