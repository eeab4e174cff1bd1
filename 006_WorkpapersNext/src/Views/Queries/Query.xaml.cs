/*
 * Window whose constructor wraps the given Query in a QueryViewModel, then loads its XAML.
 */
using System.Windows;

namespace Workpapers.Next.Views.Queries
{
    public partial class Query : Window
    {
        private QueryViewModel _viewModel;
        
        public Query(Query query)
        {
            _viewModel = new QueryViewModel(query);
            InitializeComponent();
        }
    }
}
