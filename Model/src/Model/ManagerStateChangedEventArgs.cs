using System;
using Talralor.BleLibrary;

namespace Talralor.SmartTouch.Model
{
    /// <summary>
    /// Carries the previous and current manager state; both are fixed at construction, since the
    /// setters are private.
    /// </summary>
    public class ManagerStateChangedEventArgs : EventArgs
    {
        public ManagerStateChangedEventArgs(SmManagerState oldState, SmManagerState newState)
        {
            this.Old = oldState;
            this.New = newState;
        }
        /// <summary>
        /// The old state of the manager
        /// </summary>
        public SmManagerState Old { get; private set; }
        /// <summary>
        /// The new stat of th manager.
        /// </summary>
        public SmManagerState New { get; private set; }
    }
}
