/*
 * Carries a selection change for any type T, storing both values once in the constructor; nothing
 * else can change them.
 */
using System;

namespace Talralor.SmartTouch.Model
{
    public class SelectedChangedEventArgs<T> : EventArgs
    {
        public SelectedChangedEventArgs(T previousSelected, T newSelected)
        {
            this.Previous = previousSelected;
            this.New = newSelected;
        }
        /// <summary>
        /// Holds previousSelected exactly as passed, null or default(T) included, with no check.
        /// </summary>
        public T Previous { get; private set; }
        public T New { get; private set; }
    }
}
