/*
 * Identifies an asset group in a report by integer id and name.
 */
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.FixedAssets
{
    public class ReportAssetGroupDto : IModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
     
    }
}
