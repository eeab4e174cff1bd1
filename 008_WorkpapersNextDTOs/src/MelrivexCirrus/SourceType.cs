/*
 * Describes a source type with its API kind, its name and two image paths.
 */
namespace Workpapers.Next.DTOs.MelrivexCirrus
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
