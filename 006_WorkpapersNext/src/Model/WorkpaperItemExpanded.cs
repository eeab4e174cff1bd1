using System.ComponentModel;
using System.Runtime.CompilerServices;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs;

namespace Workpapers.Next.Model
{
    /// <summary>
    /// A workpaper item as the item views show it: the item with its conversation, the sheet it
    /// sits on (looked up locally from SheetId, null when no sheet has that id) and whether it is
    /// ticked in the list. IsSelected raises PropertyChanged so the list's tick boxes follow
    /// Select All.
    /// </summary>
    public class WorkpaperItemExpanded : WorkpaperItemWithConversationDto, INotifyPropertyChanged
    {
        private bool _isSelected;

        public SheetName SheetName { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
