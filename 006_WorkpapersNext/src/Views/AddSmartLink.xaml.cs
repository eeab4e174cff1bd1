using System.ComponentModel;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.Model;
using Workpapers.Next.Utilities;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Takes a Smart Link, an anchor such as &lt;a href="..."&gt;Title&lt;/a&gt;, starting with the
    /// one on the clipboard, and hands it to SmartLinkInserter in the selection's FileName.
    /// </summary>
    internal partial class AddSmartLink : IWorkpaperResultUi, INotifyPropertyChanged
    {
        private string _error;

        public WorkpaperSelectionResult SelectionResult { get; set; }

        public string LinkText { get; set; }

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Error)));
            }
        }

        public AddSmartLink()
        {
            if (Clipboard.ContainsText() && SmartLinkParser.TryGetSmartLink(Clipboard.GetText(), out _))
            {
                LinkText = Clipboard.GetText();
            }

            DataContext = this;
            InitializeComponent();
        }

        private async void Add_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(LinkText) || !SmartLinkParser.TryGetSmartLink(LinkText, out var smartLink))
            {
                Error = "This is not a valid Smart Link.";
                return;
            }

            // Only the first anchor is kept, in the form SmartLinkInserter reads.
            SelectionResult.FileName = $"<a href=\"{smartLink.Url}\">{smartLink.Text}</a>";
            SelectionResult.WorkpaperType = WorkpaperType.SmartLink;
            await Utils.HandleUiResponse(SelectionResult);
        }

        private async void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SelectionResult.WorkpaperType = WorkpaperType.SelectionCancelled;
            await Utils.HandleUiResponse(SelectionResult);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
