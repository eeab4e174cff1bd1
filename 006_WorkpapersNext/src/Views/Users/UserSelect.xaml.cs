/*
 * Modal user picker that builds a UserSelectViewModel filtered by role and binds it. The view
 * model's commands write the chosen user into SelectedUser before closing.
 */
using System.Windows;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.Views.Users
{
    public partial class UserSelect : Window
    {
        private UserSelectViewModel _viewModel;
        
        public UserV2Dto SelectedUser { get; set; }
        
        public UserSelect(string roleToFilterBy)
        {
            _viewModel = new UserSelectViewModel(this, roleToFilterBy);
            DataContext = _viewModel;
            InitializeComponent();
        }
    }
}
