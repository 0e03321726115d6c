// Stand-in for the ProgressDialog of Parago.Windows: runs the operation without a window and writes each progress report to the log.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NLog;

namespace Parago.Windows
{
    public class ProgressDialogSettings
    {
        /// <summary>
        /// A dialog that shows each reported message below its label.
        /// </summary>
        public static readonly ProgressDialogSettings WithSubLabel = new ProgressDialogSettings();

        private ProgressDialogSettings()
        {
        }
    }

    /// <summary>
    /// Report and Current touch no WPF type, so code that reports progress also runs where WPF
    /// is missing (Mono); only Execute needs it.
    /// </summary>
    public class ProgressDialog
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly ProgressDialog mCurrent = new ProgressDialog();

        private ProgressDialog()
        {
        }

        /// <summary>
        /// The dialog that progress is reported to; also outside of Execute, so never null.
        /// </summary>
        public static ProgressDialog Current
        {
            get { return mCurrent; }
        }

        /// <summary>
        /// Logs the message that the dialog would show as its sub-label. Safe from any thread.
        /// </summary>
        public void Report(string message)
        {
            logger.Info(message);
        }

        /// <summary>
        /// Runs <paramref name="operation"/> on a worker thread (STA, so it may build WPF objects)
        /// and returns when it has finished. Like a modal dialog, the owner is disabled meanwhile;
        /// the dispatcher of the calling UI thread keeps running, so the operation may Invoke onto
        /// it. An exception of the operation is rethrown here with its stack trace.
        /// </summary>
        public static void Execute(Window owner, string label, Action operation, ProgressDialogSettings settings, string windowTitle)
        {
            logger.Info(windowTitle + " " + label);
            bool ownerWasEnabled = owner.IsEnabled;
            owner.IsEnabled = false;
            try
            {
                Exception error = null;
                Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                var frame = new DispatcherFrame();
                var worker = new Thread(() =>
                {
                    try
                    {
                        operation();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => frame.Continue = false));
                    }
                }) { IsBackground = true, Name = windowTitle };
                worker.SetApartmentState(ApartmentState.STA);
                worker.Start();
                Dispatcher.PushFrame(frame);
                worker.Join();
                if (error != null)
                    ExceptionDispatchInfo.Capture(error).Throw();
            }
            finally
            {
                owner.IsEnabled = ownerWasEnabled;
            }
        }
    }
}
