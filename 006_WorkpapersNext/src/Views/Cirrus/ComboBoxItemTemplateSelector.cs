using System.Windows;
using System.Windows.Controls;
using Workpapers.Next.DTOs.Cirrus.SourceData;

namespace Workpapers.Next.Views.Cirrus
{
  /// <summary>
  /// Determines the data template to use when a ComboBoxItem has focus
  /// </summary>
  public class ComboBoxItemTemplateSelector : DataTemplateSelector
  {
    /// <summary>
    /// The DataTemplate to use if the item is the SelectedItem of the ComboBox
    /// </summary>
    public DataTemplate SelectedTemplate { get; set; }

    /// <summary>
    /// The DataTemplate to use if the item is in the drop-down list of the ComboBox
    /// </summary>
    public DataTemplate DropDownTemplate { get; set; }

    /// <summary>
    /// Employs an override of the SelectTemplate method
    /// </summary>
    /// <param name="item"></param>
    /// <param name="container"></param>
    /// <returns></returns>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // Containers inside a ComboBoxItem are drop-down entries, and all others are treated as the
      // selected-item display.
      if (Utilities.UIUtils.FindVisualParent<ComboBoxItem>(container) != null)
        return DropDownTemplate;
      else
        return SelectedTemplate;
    }
  }

  /// <summary>
  /// Adds an icon path to a dataset, built from the pack resource folder.
  /// </summary>
  public class DatasetWithIcon : Dataset
  {
    /// <summary>
    /// When the source or its type is null, concatenation yields only the folder path.
    /// </summary>
    public string? IconPath => "/Workpapers.Next.Addin;component/Resources/Icons/MelrivexCirrusIcons/" + Source?.SourceType?.IconPath;
  }
}
