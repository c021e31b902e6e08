/*
 * Holds one named counter value within a category.
 */
namespace DPA.Monitoring.Services
{
  public record Counter(string Category, string Name, double Value);
}
