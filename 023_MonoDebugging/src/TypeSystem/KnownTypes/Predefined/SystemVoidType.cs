/*
 * Registers System.Void as a known type, looked up by that name through the domain's known types.
 */
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution;

namespace Mono.Debugging.TypeSystem.KnownTypes.Predefined;

public class SystemVoidType<TValue>(IDomainKnownTypes<TValue> domainTypes) : KnownTypeBase<TValue>("System.Void", domainTypes)
  where TValue : class;
