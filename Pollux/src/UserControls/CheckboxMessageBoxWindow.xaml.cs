/*
 * A message window shaped like MessageBox. Each constructor loads the XAML, writes the message and
 * caption into named controls, and then chooses which of the four buttons and which system icon
 * are shown. The text properties read and write those controls directly, so they work only after
 * InitializeComponent has run. Each button click stores the matching MessageBoxResult in Result
 * and closes the window, so the caller reads Result once the window has closed. Closing it any
 * other way leaves Result at the value it already held, MessageBoxResult.None unless something set
 * it.
 */
using System.Drawing;
using System.Windows;

namespace Pollux.UserControls
{
    /// <summary>
    /// Interaktionslogik für CheckboxMessageBoxWindow.xaml
    /// </summary>
    public partial class CheckboxMessageBoxWindow
    {

        #region Properties

        /// <summary>
        /// Titel-Text
        /// </summary>
        internal string Caption
        {
            // Caption is the window Title under another name.
            get { return this.Title; }
            set { this.Title = value; }
        }

        /// <summary>
        /// Meldungstext
        /// </summary>
        internal string Message
        {
            // Forwards to the named text block, which exists only after InitializeComponent.
            get { return this.TextBlock_Message.Text; }
            set { this.TextBlock_Message.Text = value; }
        }

        /// <summary>
        /// Beschriftung des OK-Buttons
        /// </summary>
        internal string OkButtonText
        {
            // Reads the label's Content as text; ToString() throws NullReferenceException if
            // Content is null. The same holds for the other three button texts.
            get { return this.Label_Ok.Content.ToString(); }
            set { this.Label_Ok.Content = value; }
        }

        /// <summary>
        /// Beschriftung des Cancel-Buttons
        /// </summary>
        internal string CancelButtonText
        {
            get { return this.Label_Cancel.Content.ToString(); }
            set { this.Label_Cancel.Content = value; }
        }

        /// <summary>
        /// Beschriftung des Yes-Buttons
        /// </summary>
        internal string YesButtonText
        {
            get { return this.Label_Yes.Content.ToString(); }
            set { this.Label_Yes.Content = value; }
        }

        /// <summary>
        /// Beschriftung des No-Buttons
        /// </summary>
        internal string NoButtonText
        {
            get { return this.Label_No.Content.ToString(); }
            set { this.Label_No.Content = value; }
        }

        /// <summary>
        /// Rückgabewert
        /// </summary>
        public MessageBoxResult Result { get; set; }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Dummykonstruktor für Datenbindung
        /// </summary>
        public CheckboxMessageBoxWindow()
        {
            // Sets no text, caption or button layout, so the buttons keep the visibility given in
            // the XAML.
            this.InitializeComponent();
        }

        /// <summary>
        /// Nur Meldung anzeigen
        /// </summary>
        /// <param name="message">Meldung</param>
        internal CheckboxMessageBoxWindow(string message)
        {
            // InitializeComponent must come first, because Message writes into TextBlock_Message,
            // which exists only afterwards.
            this.InitializeComponent();
            this.Message = message;
            // The constructors without an image collapse the icon; only those taking a
            // MessageBoxImage show it, through DisplayImage.
            this.Image_MessageBox.Visibility = Visibility.Collapsed;

            this.DisplayButtons(MessageBoxButton.OK);
        }

        /// <summary>
        /// Meldung mit Caption
        /// </summary>
        /// <param name="message">Meldung</param>
        /// <param name="caption">Fenster-Titel</param>
        internal CheckboxMessageBoxWindow(string message, string caption)
        {
            this.InitializeComponent();
            this.Message = message;
            this.Caption = caption;
            this.Image_MessageBox.Visibility = Visibility.Collapsed;

            this.DisplayButtons(MessageBoxButton.OK);
        }

        /// <summary>
        /// Meldung mit Caption und Buttons
        /// </summary>
        /// <param name="message">Meldung</param>
        /// <param name="caption">Fenster-Titel</param>
        /// <param name="button">Anzuzeigenden Buttons</param>
        internal CheckboxMessageBoxWindow(string message, string caption, MessageBoxButton button)
        {
            this.InitializeComponent();
            this.Message = message;
            this.Caption = caption;
            this.Image_MessageBox.Visibility = Visibility.Collapsed;

            this.DisplayButtons(button);
        }

        /// <summary>
        /// Meldung mit Caption und Image
        /// </summary>
        /// <param name="message">Meldung</param>
        /// <param name="caption">Fenster-Titel</param>
        /// <param name="image">Anzuzeigendes Image</param>
        internal CheckboxMessageBoxWindow(string message, string caption, MessageBoxImage image)
        {
            // Buttons default to OK alone.
            this.InitializeComponent();
            this.Message = message;
            this.Caption = caption;
            this.DisplayImage(image);

            this.DisplayButtons(MessageBoxButton.OK);
        }

        /// <summary>
        /// Meldung mit Caption, Buttons und Image
        /// </summary>
        /// <param name="message">Meldung</param>
        /// <param name="caption">Fenster-Titel</param>
        /// <param name="button">Anzuzeigenden Buttons</param>
        /// <param name="image">Anzuzeigendes Image</param>
        internal CheckboxMessageBoxWindow(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            this.InitializeComponent();
            this.Message = message;
            this.Caption = caption;
            // This collapse is undone by DisplayImage, which sets the image visible again.
            this.Image_MessageBox.Visibility = Visibility.Collapsed;

            this.DisplayButtons(button);
            this.DisplayImage(image);
        }

        #endregion

        #region "UI-Handling"
        /// <summary>
        /// Blendet Buttons ein
        /// </summary>
        /// <param name="button">Anzuzeigenden Buttons</param>
        private void DisplayButtons(MessageBoxButton button)
        {
            // Every case sets the visibility of all four buttons, so the result does not depend on
            // the XAML defaults, and calls Focus on the leading button. Any value not listed,
            // including MessageBoxButton.OK, falls to the default and shows OK alone.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    this.Button_OK.Visibility = Visibility.Visible;
                    this.Button_OK.Focus();

                    this.Button_Cancel.Visibility = Visibility.Visible;

                    this.Button_Yes.Visibility = Visibility.Collapsed;
                    this.Button_No.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNo:
                    this.Button_Yes.Visibility = Visibility.Visible;
                    this.Button_Yes.Focus();

                    this.Button_No.Visibility = Visibility.Visible;

                    this.Button_OK.Visibility = Visibility.Collapsed;
                    this.Button_Cancel.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNoCancel:
                    this.Button_Yes.Visibility = Visibility.Visible;
                    this.Button_Yes.Focus();

                    this.Button_No.Visibility = Visibility.Visible;

                    this.Button_Cancel.Visibility = Visibility.Visible;

                    this.Button_OK.Visibility = Visibility.Collapsed;
                    break;

                default:
                    this.Button_OK.Visibility = Visibility.Visible;
                    this.Button_OK.Focus();

                    this.Button_Yes.Visibility = Visibility.Collapsed;
                    this.Button_No.Visibility = Visibility.Collapsed;

                    this.Button_Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Blendet Image ein
        /// </summary>
        /// <param name="image">Anzuzeigendes Image</param>
        private void DisplayImage(MessageBoxImage image)
        {
            // Maps the WPF MessageBoxImage to a System.Drawing system icon. Several
            // MessageBoxImage names share values (Exclamation with Warning, Hand and Stop with
            // Error, Asterisk with Information), so those land in the same cases. None and any
            // other value show the information icon.
            Icon iconToDisplay;

            switch (image)
            {
                case MessageBoxImage.Warning:
                    iconToDisplay = SystemIcons.Exclamation;
                    break;

                case MessageBoxImage.Error:
                    iconToDisplay = SystemIcons.Hand;
                    break;

                case MessageBoxImage.Information:
                    iconToDisplay = SystemIcons.Information;
                    break;

                case MessageBoxImage.Question:
                    iconToDisplay = SystemIcons.Question;
                    break;

                default:
                    iconToDisplay = SystemIcons.Information;
                    break;
            }

            // The icon is passed through Util.MessageBoxUtil.ToImageSource, and its result becomes
            // the image Source. The image is then made visible, which undoes any collapse done in
            // the constructors.
            this.Image_MessageBox.Source = Util.MessageBoxUtil.ToImageSource(iconToDisplay);
            this.Image_MessageBox.Visibility = Visibility.Visible;
        }
        #endregion

        #region Events
        /// <summary>
        /// Each click handler records its own result before closing, so Result is set by the time
        /// the window has closed.
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            this.Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        private void Button_Yes_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        private void Button_No_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }
        #endregion
    }
}
