/*
 * Reports whether the current process is 64-bit, decided once in the static constructor:
 * IntPtr.Size is 8 bytes in a 64-bit process and 4 in a 32-bit one.
 */
using System.Security.Principal;

namespace GeniusExcel.Core
{
    public class ExcelUtils
    {
    	static bool is64BitExcel = false;
    	
    	static ExcelUtils()
    	{
    		try
    		{
    			if (System.IntPtr.Size == 8) // 64bit
	            { 
	                is64BitExcel = true;
	            }
    		}
    		catch(System.Exception)
    		{
    		}
    	}
    	
    	public static bool Is64BitExcel
    	{
    		get
    		{
    			return is64BitExcel;
    		}
    	}
    }
}
