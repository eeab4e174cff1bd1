/*
 * Holds a source file name together with an organisation name and ACN, and displays as the
 * organisation name.
 */
namespace Workpapers.Next.PelvetroServices.Model
{
    class Detail
    {
        [System.ComponentModel.Description("Filename")]
        internal string FileName { get; set; }

        internal string Organisation { get; set; }

        internal string ACN { get; set; }

        public override string ToString()
        {
            return Organisation;
        }

    }
}
