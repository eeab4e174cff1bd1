namespace Workpapers.Central.Model.Common
{
    /// <summary>
    /// No range check is made on Percentage.
    /// </summary>
    public class PercentDistribution
    {
        public Entity Entity { get; set; }

        public decimal Percentage { get; set; }
    }
}
