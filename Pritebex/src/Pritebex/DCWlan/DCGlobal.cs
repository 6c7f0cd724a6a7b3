using System;
using System.Management;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;


namespace Pritebex.DCWlan{
	public struct DCSignal{

		/// <summary>
		/// This is the structure that holds the
		/// parsed signal strength information.
		/// </summary>
		/// <param name="s">Strength value returned by Supplicant</param>
		public DCSignal(UInt32 s){
			// Each band of 20 raw units is one quality level, e.g. 65 gives level 3.
			int level = (int)(s/20);
			strength = (DCSignalStrength)level;			
			// Values of 100 and above give levels past the enum, so they are clamped to the top
			// level.
			if (level > (int)DCSignalStrength.DC_Signal_Excellant){
				strength = DCSignalStrength.DC_Signal_Excellant;
			}
			// convertion logic
			signalDB = (int)(s >> 1) - 100;			
		}

		public DCSignalStrength strength;
		public int signalDB;
	}
	
	public class DCRadio {
	
		public DCWirelessBand type;
		public DCRadioState state;
	}
}
