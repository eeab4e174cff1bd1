// Stands in for WPF's Window and MessageBox (PresentationFramework), which Mono lacks: a window
// here is never drawn; it keeps the dialog result its commands set and tells when it is closed.
// A message box is shown as a Windows Forms message box, which does run under Mono.
using System;

namespace System.Windows
{
    public class Window
    {
        public bool? DialogResult { get; set; }

        public event EventHandler Closed;

        public void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum MessageBoxButton
    {
        OK = 0
    }

    public enum MessageBoxImage
    {
        None = 0,
        Error = 16
    }

    public enum MessageBoxResult
    {
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The values of both enums are those of Windows Forms' MessageBoxButtons, MessageBoxIcon
            // and DialogResult.
            return (MessageBoxResult)Forms.MessageBox.Show(messageBoxText, caption, (Forms.MessageBoxButtons)button, (Forms.MessageBoxIcon)icon);
        }
    }
}
