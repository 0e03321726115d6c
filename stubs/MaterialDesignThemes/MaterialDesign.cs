// Stand-in for MaterialDesignThemes.Wpf (Snackbar, SnackbarMessageQueue, HintAssist, DialogHost), in plain WPF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Messages waiting for a <see cref="Snackbar"/>; each is shown for the duration given here.
    /// Enqueue may be called from any thread.
    /// </summary>
    public class SnackbarMessageQueue
    {
        private readonly Queue<object> mMessages = new Queue<object>();

        public SnackbarMessageQueue(TimeSpan messageDuration)
        {
            MessageDuration = messageDuration;
        }

        internal TimeSpan MessageDuration { get; }

        internal event Action MessageEnqueued;

        public void Enqueue(object content)
        {
            lock (mMessages)
                mMessages.Enqueue(content);
            MessageEnqueued?.Invoke();
        }

        internal bool TryDequeue(out object content)
        {
            lock (mMessages)
            {
                content = mMessages.Count > 0 ? mMessages.Dequeue() : null;
                return content != null;
            }
        }
    }

    /// <summary>
    /// Shows the messages of its <see cref="MessageQueue"/> one after another, each for the
    /// queue's duration, and is collapsed while there is none.
    /// </summary>
    public class Snackbar : Border
    {
        private readonly ContentPresenter mMessage = new ContentPresenter();
        private readonly DispatcherTimer mTimer = new DispatcherTimer();
        private SnackbarMessageQueue mMessageQueue;

        public Snackbar()
        {
            Background = new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32));
            TextElement.SetForeground(this, Brushes.White);
            Padding = new Thickness(16, 8, 16, 8);
            Margin = new Thickness(8);
            CornerRadius = new CornerRadius(4);
            Child = mMessage;
            Visibility = Visibility.Collapsed;
            mTimer.Tick += (s, e) => ShowNext();
        }

        public SnackbarMessageQueue MessageQueue
        {
            get => mMessageQueue;
            set
            {
                mMessageQueue = value;
                mMessageQueue.MessageEnqueued += MessageQueue_MessageEnqueued;
            }
        }

        private void MessageQueue_MessageEnqueued()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!mTimer.IsEnabled)
                    ShowNext();
            }));
        }

        private void ShowNext()
        {
            mTimer.Stop();
            if (mMessageQueue.TryDequeue(out object message))
            {
                mMessage.Content = message;
                Visibility = Visibility.Visible;
                mTimer.Interval = mMessageQueue.MessageDuration;
                mTimer.Start();
            }
            else
            {
                mMessage.Content = null;
                Visibility = Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// Hint of a TextBox: shown as its tooltip (the boxes are bound to numbers, so they are seldom
    /// empty) and, while it is empty, as grey text.
    /// </summary>
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached(
            "Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null, OnHintChanged));

        public static void SetHint(DependencyObject element, object value)
        {
            element.SetValue(HintProperty, value);
        }

        public static object GetHint(DependencyObject element)
        {
            return element.GetValue(HintProperty);
        }

        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)d;
            box.ToolTip = e.NewValue;
            if (e.OldValue == null)
            {
                box.Loaded += (s, a) => AttachAdorner(box);
                box.TextChanged += (s, a) => RefreshAdorner(box);
                if (box.IsLoaded)
                    AttachAdorner(box);
            }
            RefreshAdorner(box);
        }

        private static void AttachAdorner(TextBox box)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(box);
            if (layer != null && !(layer.GetAdorners(box) ?? new Adorner[0]).OfType<HintAdorner>().Any())
                layer.Add(new HintAdorner(box));
        }

        private static void RefreshAdorner(TextBox box)
        {
            Adorner[] adorners = AdornerLayer.GetAdornerLayer(box)?.GetAdorners(box);
            foreach (var adorner in (adorners ?? new Adorner[0]).OfType<HintAdorner>())
                adorner.InvalidateVisual();
        }

        private class HintAdorner : Adorner
        {
            public HintAdorner(TextBox box) : base(box)
            {
                IsHitTestVisible = false;
                SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = box });
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                var box = (TextBox)AdornedElement;
                string hint = GetHint(box)?.ToString();
                if (!string.IsNullOrEmpty(box.Text) || string.IsNullOrEmpty(hint))
                    return;
                var text = new FormattedText(hint, CultureInfo.CurrentUICulture, box.FlowDirection,
                    new Typeface(box.FontFamily, box.FontStyle, box.FontWeight, box.FontStretch),
                    box.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(text, new Point(box.BorderThickness.Left + box.Padding.Left + 2, (box.ActualHeight - text.Height) / 2));
            }
        }
    }

    /// <summary>
    /// Shows its Content and, while <see cref="IsOpen"/>, its <see cref="DialogContent"/> in a
    /// box over the dimmed, disabled content (template in Themes/Generic.xaml).
    /// </summary>
    public class DialogHost : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));
        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null, OnDialogContentChanged));

        /// <summary>Closes the dialog of the DialogHost that the command is raised in.</summary>
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand(nameof(CloseDialogCommand), typeof(DialogHost));

        static DialogHost()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));
        }

        public DialogHost()
        {
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => IsOpen = false));
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new List<object>();
                IEnumerator baseChildren = base.LogicalChildren;
                while (baseChildren != null && baseChildren.MoveNext())
                    children.Add(baseChildren.Current);
                if (DialogContent != null)
                    children.Add(DialogContent);
                return children.GetEnumerator();
            }
        }

        private static void OnDialogContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var host = (DialogHost)d;
            host.RemoveLogicalChild(e.OldValue);
            host.AddLogicalChild(e.NewValue);
        }
    }
}
