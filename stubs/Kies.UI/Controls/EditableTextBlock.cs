// Stand-in for the host UI library's in-place text editor (Kies.UI.Controls.EditableTextBlock) and its text box.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Kies.UI.Controls
{
    public class LenTextBox : TextBox
    {
    }

    public delegate void EditableTextChangedEventHandler(object sender, EditableTextChangedEventArgs e);

    public class EditableTextChangedEventArgs : RoutedEventArgs
    {
        public EditableTextChangedEventArgs(RoutedEvent routedEvent, string oldValue, string newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }
    }

    /// <summary>
    /// Shows Text; a click on it in a list item that was already selected edits it in a LenTextBox,
    /// once the double-click time has passed without a second click (a double-click stays the
    /// list's). Enter or leaving the box shows the new text and raises EditableTextChanged with the
    /// old and new text, for the owner to store; Escape drops the edit.
    /// </summary>
    public class EditableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
            new FrameworkPropertyMetadata(string.Empty));

        public static readonly RoutedEvent EditableTextChangedEvent = EventManager.RegisterRoutedEvent("EditableTextChanged",
            RoutingStrategy.Bubble, typeof(EditableTextChangedEventHandler), typeof(EditableTextBlock));

        private readonly TextBlock _textBlock = new TextBlock();
        private readonly LenTextBox _textBox = new LenTextBox();
        private readonly DispatcherTimer _editTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(GetDoubleClickTime()) };
        private bool _isSelectedOnPress;

        public EditableTextBlock()
        {
            _editTimer.Tick += (s, e) => BeginEdit();
            _textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            _textBox.KeyDown += TextBox_KeyDown;
            _textBox.LostKeyboardFocus += (s, e) => EndEdit(true);
            Content = _textBlock;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event EditableTextChangedEventHandler EditableTextChanged
        {
            add { AddHandler(EditableTextChangedEvent, value); }
            remove { RemoveHandler(EditableTextChangedEvent, value); }
        }

        [DllImport("user32.dll")]
        private static extern uint GetDoubleClickTime();

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _editTimer.Stop();
            ListBoxItem item = ItemsControl.ContainerFromElement(null, this) as ListBoxItem;
            _isSelectedOnPress = e.ClickCount == 1 && item != null && item.IsSelected;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_isSelectedOnPress && Content == _textBlock)
            {
                _editTimer.Start();
            }
            _isSelectedOnPress = false;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _editTimer.Stop();
        }

        private void BeginEdit()
        {
            _editTimer.Stop();
            _textBox.Text = Text;
            Content = _textBox;
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                _textBox.Focus();
                _textBox.SelectAll();
            }));
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                EndEdit(e.Key == Key.Enter);
                e.Handled = true;
            }
        }

        private void EndEdit(bool commit)
        {
            if (Content != _textBox)
            {
                return;
            }
            Content = _textBlock;
            if (commit)
            {
                string oldValue = Text;
                SetCurrentValue(TextProperty, _textBox.Text);
                RaiseEvent(new EditableTextChangedEventArgs(EditableTextChangedEvent, oldValue, _textBox.Text));
            }
        }
    }
}
