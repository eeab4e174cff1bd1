using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Workpapers.Next.Model;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Lists every sheet's range of one name with its value and their total; double-clicking a line
    /// goes to that range.
    /// </summary>
    public partial class SumRangeDetailsWindow
    {
        public List<RangeDetail> RangeDetails { get; }

        public decimal Total => RangeDetails.Sum(r => r.ValueDecimal);

        public SumRangeDetailsWindow(List<RangeDetail> rangeDetails)
        {
            RangeDetails = rangeDetails;
            DataContext = this;
            InitializeComponent();
        }

        private void RangeDetails_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((sender as DataGrid)?.SelectedItem as RangeDetail)?.NavigateTo();
        }
    }
}
