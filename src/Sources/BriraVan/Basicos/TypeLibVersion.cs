/*
 * Declares an assembly-level, COM-visible attribute. Its Version property always reads the version
 * of the assembly that defines the attribute, so nothing given where the attribute is applied
 * changes what it returns.
 */
using System;

namespace BriraVan
{
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
   public sealed class TypeLibVersionAttribute : Attribute
	{
		public string Version
		{
			get
			{
                return typeof(TypeLibVersionAttribute).Assembly.GetName().Version.ToString();
            }
		}
	}
}
