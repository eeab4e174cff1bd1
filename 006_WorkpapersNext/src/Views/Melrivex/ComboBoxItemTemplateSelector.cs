/*
 * Picks a template for each dataset item, so the closed combo box shows SelectedTemplate and the
 * rows in the open drop-down list show DropDownTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workpapers.Next.Views.Melrivex
{
    /// <summary>
    /// Used to display a custom template for datasets
    /// See: http://stackoverflow.com/questions/10690120/wpf-control-template-for-combobox-and-its-popup-separately
    /// </summary>
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DropDownTemplate { get; set; }
        public DataTemplate SelectedTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Rows in the popup have a ComboBoxItem ancestor and the closed box's content does
            // not, so a null parent selects SelectedTemplate.
            return Utilities.UIUtils.FindVisualParent<ComboBoxItem>(container) == null 
                ? SelectedTemplate 
                : DropDownTemplate;
        }
    }
}
