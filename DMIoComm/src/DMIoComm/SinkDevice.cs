/*
 * Holds a sink's name, its normalized address and an error code; equality compares only the
 * normalized address. The constructor uppercases the address, turns colons into dashes, and adds
 * dashes to an address that has none and is longer than ten characters.
 */
using System;
using System.Linq;

namespace DMIoComm
{
    public class SinkDevice
    {
        string _sinkName = null;
        string _sinkMACStr = null;
        int _errCode = 0;
        public SinkDevice(string id, string name, int err)
        {
            _sinkName = name;
            // id must not be null, because ToUpper is called on it.
            _sinkMACStr = id.ToUpper().Replace(':', '-');
            if (!_sinkMACStr.Contains("-") && _sinkMACStr.Length > 10)
            {
                // Dashes are inserted from the right so earlier positions do not shift:
                // "AABBCCDDEEFF" becomes "AA-BB-CC-DD-EE-FF".
                for (int i = 10; i >= 2; i -= 2)
                {
                    _sinkMACStr = _sinkMACStr.Insert(i, "-");
                }
            }
            _errCode = err;
        }

        public string sinkName { get { return _sinkName; } }
        public string sinkMACStr { get { return _sinkMACStr; } }
        public int errCode { get { return _errCode; } }
        public override string ToString()
        {
            return sinkName + "\n" + sinkMACStr;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            SinkDevice sink = obj as SinkDevice;
            if (sink == null)
                return false;

            // Name and error code are ignored, so two sinks with the same address are equal.
            return sink.sinkMACStr.Equals(sinkMACStr);
        }
    }
}
