using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using NLog;
using Squirrel;
using Util.Helpers;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;

namespace Pollux
{
    /// <summary>
    /// Main application class
    /// </summary>
    public class App : Application
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        
        public static bool IsShutdownIntentional = false;

        public static bool IsFirstRun = false;
        public static bool IsUpdate = false;

        private bool _contentLoaded;

        public App()
        {  
            System.Windows.FrameworkCompatibilityPreferences.KeepTextBoxDisplaySynchronizedWithTextProperty = false;
        }

        /// <summary>
        /// Performs the application start up actions
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            SetupLogging();

            //Register exception handlers
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            // Set language to the current UI culture
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof (FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag)));

            SetupSquirrel();
        }

        private void SetupSquirrel()
        {
            //Set up Squirrel

            if (!NetHelper.CheckForInternetConnection())
                return;

            using (var mgr = new UpdateManager(NetHelper.PolluxUpdateUrl))
            {
                SquirrelAwareApp.HandleEvents(
                    v => { mgr.CreateShortcutForThisExe(); },
                    v => { mgr.CreateShortcutForThisExe(); },
                    null,
                    v => { mgr.RemoveShortcutForThisExe(); },
                    onFirstRun: () => { IsFirstRun = true; });
            }
        }

        /// <summary>
        /// Adds a NLog logifle target and adds a little header to the logfile
        /// </summary>
        private void SetupLogging()
        {
            var nLogConfiguration = new NLog.Config.LoggingConfiguration();

            var logFile = new NLog.Targets.FileTarget
            {
                FileName = PolluxFileHelper.PolluxLogfilePath,
                LineEnding = NLog.Targets.LineEndingMode.Default,
                Encoding = Encoding.UTF8,
                Layout = @"${longdate} ${message} ${exception:format=toString,Data:maxInnerExceptionLevel=5}",
                AutoFlush = true,
                DeleteOldFileOnStartup = false,
                ArchiveAboveSize = 1000000,
                MaxArchiveFiles = 1,
                ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.Rolling


            };

            nLogConfiguration.AddTarget("logfile", logFile);

            var rule1 = new NLog.Config.LoggingRule("*", LogLevel.Debug, logFile);

            nLogConfiguration.LoggingRules.Add(rule1);

            NLog.LogManager.Configuration = nLogConfiguration;

            logger.Info("Logging set up successfully");

            logger.Info("Pollux Assembly Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString() +
                        "; File Version " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion +
                        "; Product Version " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);

        }

        private void Current_DispatcherUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = e.Exception;

                e.Handled = true;

                var message = LogException(ex);

                Pollux.Properties.Settings.Default.DidExitWithoutError = false;
                Pollux.Properties.Settings.Default.Save();

                ShowUnhandledExceptionMessage(message);
            }
            finally
            {
                if (Current != null)
                {
                    Current.Shutdown();
                }
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (System.Exception)e.ExceptionObject;

                var message = LogException(ex);

                Pollux.Properties.Settings.Default.DidExitWithoutError = false;
                Pollux.Properties.Settings.Default.Save();

                ShowUnhandledExceptionMessage(message);
            }
            finally
            {
                // The exception may come from another thread; Shutdown runs on the dispatcher's.
                Current?.Dispatcher.BeginInvoke(new Action(() => Current.Shutdown()));
            }
        }

        /// <summary>
        /// Shows a dialog asking the users to send the error report to the developers
        /// </summary>
        /// <param name="message">The error message</param>
        private void ShowUnhandledExceptionMessage(string message)
        {
            if (MessageBox.Show(
                    "Leider ist ein Fehler aufgetreten und das Programm muss beendet werden. Wir werden versuchen, Ihren letzten Arbeitsstand beim Neustart wiederherzustellen.\n\nUm uns bei der Fehlerbehebung zu unterstützen, kann das Programm nun einen automatischen Fehlerbericht senden. Möchten Sie den Fehlerbericht jetzt senden?",
                    "Unbekannter Fehler", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
            {
                SendErrorReport(message);
            }
        }

        /// <summary>
        /// Sends an error report via Email
        /// </summary>
        /// <param name="message">The error message to send</param>
        private void SendErrorReport(string message)
        {
            var messageText = "Pollux Version: " +
                              Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n\n" + message;

            var polluxLogfile = PolluxFileHelper.PolluxLogfilePath;

            if (!File.Exists(polluxLogfile))
            {
                logger.Error("Cannot send log file error message: file does not exist");
                return;
            }

            try
            {
                MailMessage mail = new MailMessage();
                SmtpClient SmtpServer = new SmtpClient("smtp.bugreports.example");

                mail.From = new MailAddress("bugs@bugreports.example");

                mail.To.Add("developer@bugreports.example");

                mail.Subject = "Pollux Bug Report";
                mail.Body = messageText;

                if (File.Exists(polluxLogfile))
                    mail.Attachments.Add(new Attachment(polluxLogfile));

                SmtpServer.Port = 587;
                SmtpServer.UseDefaultCredentials = false;
                SmtpServer.Credentials = new System.Net.NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
                SmtpServer.EnableSsl = true;
                SmtpServer.Timeout = 100000;

                SmtpServer.Send(mail);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Adds the given Exeption and all inner exceptions to the error log
        /// </summary>
        /// <param name="ex"></param>
        /// <returns>The content of the logged exceptions as string</returns>
        private string LogException(Exception ex)
        {
            var messageBuilder = new StringBuilder(ex.Message);
            messageBuilder.AppendLine();
            messageBuilder.AppendLine();
            messageBuilder.Append(ex.StackTrace);
            messageBuilder.AppendLine();
            messageBuilder.AppendLine();
            messageBuilder.Append("----");
            messageBuilder.AppendLine();
            messageBuilder.AppendLine();

            //Unwind inner exceptions
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;

                messageBuilder.Append(ex.Message);
                messageBuilder.AppendLine();
                messageBuilder.AppendLine();
                messageBuilder.Append(ex.StackTrace);
                messageBuilder.AppendLine();
                messageBuilder.AppendLine();
                messageBuilder.Append("----");
                messageBuilder.AppendLine();
                messageBuilder.AppendLine();
            }

            var message = messageBuilder.ToString();

            logger.Error(message);
            return message;
        }




        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            System.Uri resourceLocater = new System.Uri("/Pollux;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen("resources/splash.jpg");
            splashScreen.Show(true);

            App app = new App();
                app.InitializeComponent();
                app.Run();
        }
    }
}
