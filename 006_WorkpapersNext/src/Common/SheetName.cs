namespace Workpapers.Next.Common
{
    /// <summary>
    /// A worksheet as the item views list it: its SheetId custom property (null when only names
    /// were asked for), its name and whether it is visible.
    /// </summary>
    public class SheetName
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
