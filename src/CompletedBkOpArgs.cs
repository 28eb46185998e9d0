/*
 * Event arguments that report a background operation's success, log text and result object,
 * defaulting to failure, an empty log and null.
 */
using System;
using System.Windows;

namespace Slide3
{
    public class CompletedBkOpArgs : EventArgs
    {
        public bool success;
        public string log;
        public object obj;

        public CompletedBkOpArgs()
        {
            success = false;
            log = "";
            obj = null;
        }
    }
}
