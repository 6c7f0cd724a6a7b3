/*
 * Builds a service discovery response record from one space-separated text line: a MAC-style peer
 * address, a short counter and a hex string of the response bytes. The constructor fills the
 * public fields as it parses. A UPnP payload becomes one text description, and a DNS-SD payload
 * becomes the joined length-prefixed strings that follow the query name. Parse failures are caught
 * and traced. Early exits leave the fields as far as they were filled, and serviceDesc stays empty
 * unless its branch completes.
 */
using System;

namespace Pritebex.DCWlan
{
#region DC P2P Service Discovery Response events class descriptor
 public class DCP2PServiceDiscResp
 {
   public System.Net.NetworkInformation.PhysicalAddress peerAddr;
   public DCP2PVInterface.P2PServiceType serviceType;
   public string serviceDesc;
   /// <summary>
   /// Parsed from the second token; stays 0 when parsing stops before it.
   /// </summary>
   public short updated;

   /// <summary>
   /// Expects exactly three tokens; any other count leaves peerAddr as None and serviceDesc empty,
   /// with no error traced.
   /// </summary>
   internal DCP2PServiceDiscResp(string desc)
   {
     NativeWifi.traceSrc.TraceInformation( "DCP2PServiceDiscResp::DCP2PServiceDiscResp:  {0} " , desc );
     peerAddr = System.Net.NetworkInformation.PhysicalAddress.None;
     serviceDesc = "";
     string[] separatingChars = {" "};
     string[] desc_list = desc.Split(separatingChars, StringSplitOptions.None);
     if ( (desc_list != null) && (desc_list.Length == 3) )
     {
       string sResp = null;
       try 
       {
         char[] upnpChars = null;
         char[] dnsChars = null;
         string hexa = null;
         string queryName = null;
         // Colons become dashes and letters are uppercased so that, for example, aa:bb:cc:dd:ee:ff
         // is parsed as AA-BB-CC-DD-EE-FF.
         peerAddr = System.Net.NetworkInformation.PhysicalAddress.Parse(desc_list[0].ToUpper().Replace(':','-'));
         if (peerAddr != System.Net.NetworkInformation.PhysicalAddress.None)
         {
           updated = short.Parse(desc_list[1]);
           // The first two bytes are a little-endian length, so their hex pairs are swapped: 0A00
           // becomes 000A, giving respLen 10. The length excludes the two length bytes themselves,
           // as the later (respLen+2)*2 totals show.
           sResp = desc_list[2].Substring(2,2) + desc_list[2].Substring(0,2);
           UInt16 respLen = UInt16.Parse(sResp,System.Globalization.NumberStyles.HexNumber);
           if (respLen <= 3)
           {
              NativeWifi.traceSrc.TraceInformation( "Invalid service resp from {0}" , peerAddr);
              // This return inside try exits the constructor with serviceDesc still empty.
              return;
           }
           byte protocolType = byte.Parse( desc_list[2].Substring(4,2), System.Globalization.NumberStyles.HexNumber);
           byte transactionId = byte.Parse(desc_list[2].Substring(6,2), System.Globalization.NumberStyles.HexNumber);
           byte statusCode = byte.Parse(desc_list[2].Substring(8,2), System.Globalization.NumberStyles.HexNumber);
           byte version=0;
           if (protocolType == 2 /* Upnp Service Entry */)
           {
              // Four header bytes (protocol, transaction, status, version) are removed, so the
              // loop copies only text, which starts at byte 6, hex offset 12; respLen 10 yields 6
              // characters read from hex offsets 12 through 22.
              respLen = (UInt16)(respLen-4);
              version = byte.Parse(desc_list[2].Substring(10,2), System.Globalization.NumberStyles.HexNumber);
              serviceType = DCP2PVInterface.P2PServiceType.Service_Upnp;
              upnpChars = new char[respLen];
              for (int i = 0 ; i < respLen; )
              {
                 upnpChars[i] = (char) byte.Parse( desc_list[2].Substring((i+6) * 2 ,2), System.Globalization.NumberStyles.HexNumber);
                 i = i + 1;
              }
              serviceDesc = new string(upnpChars);
           }
           else if (protocolType == 1)
           {
              int idx=10, labelLength, data_tot, charCount, tmp_idx, hex0, hex1, hex2; 
              serviceType = DCP2PVInterface.P2PServiceType.Service_DnsSD;
              dnsChars = new char[respLen];
              // Counts hex characters including the length field: respLen 20 gives (20+2)*2 = 44.
              int resplen_inHex = ((respLen+2) << 1);
              if (10+2 >resplen_inHex)
              {
                 goto EXIT_LABEL;
              }
              hexa = desc_list[2].Substring(10, 2);
              labelLength = int.Parse(hexa, System.Globalization.NumberStyles.HexNumber);
              charCount = 0;
              idx = 12; //assign idx to 12
              
              // Label bytes occupy hex offsets 12 up to 12+2*labelLength, which equals
              // (labelLength+6)*2, so a larger value would read past the data.
              if ((labelLength + 6) * 2 > resplen_inHex)
              {
                 goto EXIT_LABEL;
              }
              for (tmp_idx = 0;tmp_idx < labelLength; tmp_idx++)
              {
                hexa = desc_list[2].Substring(idx,2);
                dnsChars[charCount] = (char)byte.Parse(hexa, System.Globalization.NumberStyles.HexNumber);
                charCount = charCount + 1;
                idx = idx + 2;
              }
              queryName = new string(dnsChars,0,charCount);
              data_tot = ((respLen+2) << 1);     // Bytes -> Nibbles
              int idx2 = idx+4;
              if (idx2 > data_tot)
              {
                goto EXIT_LABEL;
              }
              // When the next two bytes are C0 0C, idx moves past them; otherwise idx stays put
              // and those bytes become the first of the three read below.
              hexa = desc_list[2].Substring(idx, 4);
              hexa = hexa.ToUpper();
              if (hexa == "C00C")
              {
                queryName = queryName + "._tcp.local.";
                idx = idx2;
              }
              if ((idx + 4) > data_tot)   // Skip over secondary pointers
              {
                goto EXIT_LABEL;
              }
              // These three bytes are read in order to move idx six hex characters forward, to the
              // first length byte of the record data.
              hexa = desc_list[2].Substring(idx, 2);
              hex0 = byte.Parse(hexa,System.Globalization.NumberStyles.HexNumber);
              idx = idx+2;
              hexa = desc_list[2].Substring(idx,2);
              hex1 = byte.Parse(hexa,System.Globalization.NumberStyles.HexNumber);
              idx =idx +2;
              int idx3 = (idx+2);
              if(idx3 > data_tot)
              {
                goto EXIT_LABEL;
              }
              hexa = desc_list[2].Substring(idx, 2);
              hex2 = byte.Parse(hexa, System.Globalization.NumberStyles.HexNumber);
              idx = idx3;

              // This restarts filling from the start of dnsChars, so the final description holds only
              // the length-prefixed strings read in the loop.
              charCount = 0;
              // Each pass reads one length byte and then that many character bytes, appending them
              // with no separator: 03 a b c 02 d e yields abcde. The loop ends only when idx
              // reaches data_tot.
              do
              {
                 data_tot = ((respLen+2) << 1);     // Bytes -> Nibbles
                 if (idx >= data_tot)     // Skip RR record, flags and TTL
                    break;

                 hexa = desc_list[2].Substring(idx, 2);
                 idx = idx + 2;
                 labelLength = int.Parse(hexa, System.Globalization.NumberStyles.HexNumber);
                 if (labelLength*2 + idx > data_tot)
                 {
                    // idx has already passed the length byte, so the next pass treats the
                    // following byte as a new length.
                    continue;
                 }
                 for (int i =0 ; i<labelLength; i++)
                 {
                    hexa = desc_list[2].Substring(idx, 2);
                    dnsChars[charCount] = (char)byte.Parse(hexa, System.Globalization.NumberStyles.HexNumber);
                    charCount = charCount + 1;
                    idx = idx + 2;
                 }
              }while(true);
              serviceDesc = new string(dnsChars,0,charCount);
           }
           NativeWifi.traceSrc.TraceInformation( "New service resp obj: {0}, {1}" , peerAddr, serviceDesc); 
         }
       }
       catch (System.Exception e)
       {
         // A short hex string, bad digits or a bad address throws here. Only the message is
         // traced, and the fields keep whatever was set before the throw.
         NativeWifi.traceSrc.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, e.Message);
       } 
     }
     // Every goto lands here, leaving try without the success trace and with serviceDesc
     // unchanged.
     EXIT_LABEL: return;
   }
 }

#endregion
}
