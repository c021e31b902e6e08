// Stands in for the IDE AI assistant's token counter; the tokens are those of the cl100k_base encoding, counted by Microsoft.ML.Tokenizers.
using Microsoft.ML.Tokenizers;

namespace JetBrains.ReSharper.Feature.Services.AI.Explain;

public sealed class GPTChatTokenCounter : IChatTokenCounter
{
  private static readonly Tokenizer ourTokenizer = TiktokenTokenizer.CreateForModel("gpt-3.5-turbo");

  public GPTChatTokenCounter(TokenProfile profile) => Profile = profile;

  public TokenProfile Profile { get; }

  public int Count(string text) => ourTokenizer.CountTokens(text);

  public int CountTokens(string text) => Count(text);
}
