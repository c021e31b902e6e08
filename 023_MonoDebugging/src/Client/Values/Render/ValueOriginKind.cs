/*
 * Lists where a shown value can come from; members take implicit values from 0, so LocalVariable
 * is 0 and Object is 20.
 */
namespace Mono.Debugging.Client.Values.Render
{
	public enum ValueOriginKind
	{
		LocalVariable,
		Argument,
		This,
		Field,
		Property,
		Expression,
		Return,
		ArrayElement,
		MethodInvocation,
		ExceptionObject,
		DereferencedValue,
		Base,
		Other,
		Group,
		SyntheticVariable,
		SyntheticGroup,
		TypeVariable,
		TypeVariableGroup,
		DelegateCapturedVariables,
		Method,
		Object,
	}
}
