namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// The nullable analysis attribute of newer frameworks, missing from .NET Framework 4.8.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue)]
	internal sealed class NotNullAttribute : Attribute
	{
	}
}
