// Stands in for the IDE's document transactions namespace, which part 006 imports without taking a type from it.
namespace JetBrains.DocumentModel.Transactions;

public static class DocumentTransactionsNamespace
{
}
