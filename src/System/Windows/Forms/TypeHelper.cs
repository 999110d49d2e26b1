/*
 * Looks up the GuidAttribute declared directly on a type and returns its value as a Guid.
 */
using System;
namespace System.Windows.Forms
{
	public class TypeHelper
	{
        public static Guid GetTypeGuid(Type t) 
        {
            // Inherited attributes are ignored, and the first match returns at once.
            foreach (System.Runtime.InteropServices.GuidAttribute guidAttr in t.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false)) 
            {
                return new Guid(guidAttr.Value);
            }

            return Guid.Empty;
        }		
	}
}
