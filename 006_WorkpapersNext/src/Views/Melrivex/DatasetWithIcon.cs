/*
 * Adds a resource path for the dataset, built from its source type's icon name.
 */
using Workpapers.Next.DTOs.MelrivexCirrus;

namespace Workpapers.Next.Views.Melrivex
{
    public class DatasetWithIcon : Dataset
    {
        public string IconPath => $"/ Workpapers.Next.Addin;component/Resources/Icons/MelrivexCirrusIcons/{Source?.SourceType?.IconPath}";
    }
}
