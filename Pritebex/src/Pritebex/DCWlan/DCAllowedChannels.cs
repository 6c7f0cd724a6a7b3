using Pritebex.DCWlan;

namespace Pritebex.DCWlan
{
	/// <summary>
	/// This class is the managed reflection of 
	/// DCWLAN_ALLOWED_CHANNELS structure that is
	/// defined in the unmanaged code.
	/// </summary>
	public class DCAllowedChannels
	{
		/// <summary>
		/// len gives how many entries of channel are in use; it is not taken from the array length.
		/// </summary>
		public byte[] channel;
		public int len;
	}
}
