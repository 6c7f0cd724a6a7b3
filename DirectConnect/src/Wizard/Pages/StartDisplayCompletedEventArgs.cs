/*
 * Event data carrying the outcome status of a display start, set once when constructed.
 */
using System;

namespace DirectConnect.Wizard.Pages
{
    public class StartDisplayCompletedEventArgs : EventArgs
    {
        public StartDisplayCompletedEventArgs(StartDisplayStatus status)
        {
            this.Status = status;
        }

        public StartDisplayStatus Status
        {
            get;
            private set;
        }
    }
}
