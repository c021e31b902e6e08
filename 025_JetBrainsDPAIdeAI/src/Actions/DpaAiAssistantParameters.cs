/*
 * Holds two integer limits for the AI assistant as public constants.
 */
namespace JetBrains.DPA.Ide.AI.Actions;

public class DpaAiAssistantParameters
{
  public const int SystemContextTokenLimit = 5000;
  public const int MaxStacktraceFrames = 6;
}
