/*
 * Event data carrying one integer RSSI reading, set in the constructor and read-only to everyone
 * else.
 */
using System;

namespace Talralor.SmartTouch.Model
{
    public class RssiUpdatedEventArgs : EventArgs
    {
        public RssiUpdatedEventArgs(int rssi)
        {
            this.Rssi = rssi;
        }

        public int Rssi { get; private set; }
    }
}
