/*
 * Loads the active users for the picker, optionally restricted to partners or managers, and holds
 * the selection that the OK command passes back to the window. The property setters raise change
 * notifications, so the bound list fills in once the asynchronous load completes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Workpapers.Next.DTOs.Users;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;

namespace Workpapers.Next.Views.Users
{
    public class UserSelectViewModel : ViewModelBase
    {
        public readonly UserSelect Window;
        
        private readonly string _roleToFilterBy;

        private UserV2Dto _selectedUser;
        private IEnumerable<UserV2Dto> _users;

        public UserV2Dto SelectedUser
        {
            get => _selectedUser;
            set
            {
                _selectedUser = value;
                OnPropertyChanged(nameof(SelectedUser));
            }
        }

        public IEnumerable<UserV2Dto> Users
        {
            get => _users;
            set
            {
                _users = value;
                OnPropertyChanged(nameof(Users));
            }
        }
        
        public OkCommand OkCommand { get; set; }
        
        public CancelCommand CancelCommand { get; set; }

        public UserSelectViewModel(UserSelect window, string roleToFilterBy)
        {
            Window = window;
            _roleToFilterBy = roleToFilterBy;
            // This call is not awaited, so the constructor returns at once. Users stays null until
            // the request finishes and its setter notifies the view.
            LoadData();

            OkCommand = new OkCommand(this);
            CancelCommand = new CancelCommand(this);
        }

        private async Task LoadData()
        {
            // The role is mapped to a query string, for example "Partner" becomes
            // "api/users?filterByPartner=true". Any other role, including null, requests all
            // users.
            var withRole = _roleToFilterBy switch
            {
                "Partner" => "?filterByPartner=true",
                "Manager" => "?filterByManager=true",
                _ => string.Empty
            };
            
            var users = await new ApiService().GetHttpResponseAsync<List<UserV2Dto>>($"api/users{withRole}");

            // Inactive users are dropped. Where is lazy, so the filter runs each time the list is
            // enumerated.
            Users = users.Where(u => !u.Inactive);
        }
    }
}
