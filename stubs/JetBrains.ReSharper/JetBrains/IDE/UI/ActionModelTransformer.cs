// Stands in for the IDE backend's base of the transformers of the action descriptions sent to the frontend.
namespace JetBrains.IDE.UI;

public abstract class ActionModelTransformer
{
}
