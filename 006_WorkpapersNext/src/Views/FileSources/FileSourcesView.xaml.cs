/*
 * Connects the file source window to a FileSourcesViewModel that it creates itself. It also adds
 * small input behaviours: Return moves focus to the file list, a first click on an unfocused text
 * box only focuses it, and a text box that raises the select event gets all its text selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Serilog;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;
using Workpapers.Next.DTOs.Enums;
using Workpapers.Next.DTOs.Interfaces;
using Workpapers.Next.PelvetroServices.Model;
using Workpapers.Next.Services;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Utilities;
using Workpapers.Next.Views.Base;
using TextBox = System.Windows.Controls.TextBox;

namespace Workpapers.Next.Views.FileSources
{
    internal partial class FileSourcesView
    { 
        private readonly FileSourcesViewModel _viewModel;

        public FileSourcesView()
        {
            _viewModel = new FileSourcesViewModel();
            // The data context is set before InitializeComponent, so bindings created while the
            // markup loads already find the view model.
            DataContext = _viewModel;
            InitializeComponent();
        }

        private void UIElement_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ListBox.Focus();
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element to the nearest enclosing TextBox. A
        /// click outside any TextBox, or from a source that is not a UIElement, passes through
        /// untouched.
        /// </summary>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent == null) return;

            var textBox = (TextBox)parent;

            if (textBox.IsKeyboardFocusWithin) return;

            // If the text box is not yet focused, give it the focus and
            // stop further processing of this click event.
            textBox.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// Acts only when the event comes from a TextBox, so events bubbling from other controls
        /// are ignored.
        /// </summary>
        private void SelectAllText(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBox textBox)
                textBox.SelectAll();
        }
    }
}
