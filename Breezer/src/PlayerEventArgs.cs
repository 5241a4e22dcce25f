/*
 * Immutable event data recording whether a player event came from the user interface. Empty is one
 * shared instance with FromUI set to false.
 */
using System;

namespace Ixnerix.Breezer
{
    public class PlayerEventArgs : EventArgs
    {
        private readonly bool fromUI;
        private static readonly PlayerEventArgs empty;

        public static PlayerEventArgs Empty
        {
            get
            {
                return empty;
            }
        }

        public bool FromUI
        {
            get
            {
                return fromUI;
            }
        }

        /// <summary>
        /// Runs before Empty is first read, so Empty is never null.
        /// </summary>
        static PlayerEventArgs()
        {
            empty = new PlayerEventArgs(false);
        }

        public PlayerEventArgs(bool fromUI)
        {
            this.fromUI = fromUI;
        }
    }
}
