using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MightyViewer.Controls
{
    /// <summary>
    /// Text that reads as a plain block until double-clicked; Enter or losing focus ends the edit
    /// and writes the text to the binding source.
    /// </summary>
    public class EditableTextBlock : TextBox
    {
        public EditableTextBlock()
        {
            Background = Brushes.Transparent;
            EndEdit();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            IsReadOnly = false;
            BorderThickness = new Thickness(1);
            SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                EndEdit();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            EndEdit();
        }

        private void EndEdit()
        {
            GetBindingExpression(TextProperty)?.UpdateSource();
            IsReadOnly = true;
            BorderThickness = new Thickness(0);
        }
    }
}
