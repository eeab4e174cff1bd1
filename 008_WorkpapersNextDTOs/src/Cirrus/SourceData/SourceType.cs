/*
 * Kind of data source, with its API type, display name, and image and icon paths.
 */
namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    public class SourceType
    {
        public int Id { get; set; }

        public CirrusApiType ApiType { get; set; }

        public string Name { get; set; }

        public string ImagePath { get; set; }

        public string IconPath { get; set; }
    }
}
