/*
 * Declares the attribute the C# compiler uses to mark extension methods, hidden from COM.
 */
namespace System.Runtime.CompilerServices
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal sealed class ExtensionAttribute : Attribute
	{
	}
}
