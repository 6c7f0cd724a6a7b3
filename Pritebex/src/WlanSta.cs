/*
 * A hardware address that also carries name and type strings, which start empty.
 */
using System;
using System.Net.NetworkInformation;

class WlanSta : PhysicalAddress
{
    public string _name;
    public string _type;
 
    public WlanSta(Byte[] address) : base(address)
    {
        _name = "";
        _type = "";
    }
}
