// Stand-in for the framework's long-action support in namespace RFC: a handler interface, a synchronous handler and the worker passed to the work delegate.

using System;
using System.ComponentModel;

namespace RFC
{
    /// <summary>Runs long actions (with a progress window in the application) and marshals calls to the GUI thread.</summary>
    public partial interface ILongActionHandler
    {
        /// <summary>Prepares the next long action.</summary>
        void SetupLongAction(string title, bool canCancel, bool showProgress = false);

        /// <summary>Runs work with an RFCBackgroundWorker as sender; returns the worker's result.</summary>
        object DoLongAction(DoWorkEventHandler work, object argument = null);

        /// <summary>Runs an action on the GUI thread.</summary>
        void ExecOnGUI(Action action);

        /// <summary>Keeps the progress display alive for the given milliseconds.</summary>
        void KeepAlive(long milliseconds = 1000);
    }

    /// <summary>The worker handed to a long action; reports progress and carries the result.</summary>
    public partial class RFCBackgroundWorker : BackgroundWorker
    {
        public RFCBackgroundWorker(ILongActionHandler longActionHandler)
        {
            LongActionHandler = longActionHandler;
            WorkerReportsProgress = true;
        }

        public ILongActionHandler LongActionHandler { get; }

        /// <summary>Result of the work, returned by DoLongAction.</summary>
        public object Result { get; set; }
    }

    /// <summary>A handler without a window: runs every long action and GUI call at once on the calling thread.</summary>
    public partial class LongActionHandler : ILongActionHandler
    {
        public string Title { get; private set; }

        public void SetupLongAction(string title, bool canCancel, bool showProgress = false)
        {
            Title = title;
        }

        public object DoLongAction(DoWorkEventHandler work, object argument = null)
        {
            RFCBackgroundWorker worker = new RFCBackgroundWorker(this);
            DoWorkEventArgs e = new DoWorkEventArgs(argument);
            work(worker, e);
            return worker.Result ?? e.Result;
        }

        public void ExecOnGUI(Action action)
        {
            action();
        }

        public void KeepAlive(long milliseconds = 1000)
        {
        }
    }
}
