using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Pritebex.DCWlan {
	/// <summary>
	/// This is a helper class used by DCWlan component.
	///				It encapuslates wlan error code and a string of 
	///				Descrpiton if any. It is to be used for 'read only'.
	/// </summary>
	[Description("This is a helper class used by DCWlan component.\n\t\t\t\t It encapuslates wlan error code and a string of \n\t\t\t\t Descrpiton if any. It is to be used for 'read only'.")]
	public class StringWlanError:IDisposable {
		/// <summary>
		/// Safe Handle structure do not support more than 15 args.
		/// Hence WlanError has to be divided into 2 
		/// part.enum and description. I cannot use method defined 
		/// in structure WlanError to avoid constructor. Also I 
		/// strongly beleive that even a single constructor defined
		/// in a structure does not allow the client to instantiate
		/// the structure through a parameter-less constructor.
		/// </summary>
		public UInt32 dwWlanErrorCode;
		public String errorMsg; 

		/// <summary>
		/// Nothing here holds unmanaged resources, so this does nothing; subclasses override it to
		/// free their own state when disposing is true.
		/// </summary>
		protected virtual void Dispose ([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
		}
	
		public void Dispose() {
			Dispose (true);
			// Dispose has done the cleanup, so the finalizer need not run for this object.
			System.GC.SuppressFinalize(this);
		}
	}
}
