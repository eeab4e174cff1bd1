/*
 * Seven positions: four sides, horizontal and vertical middles, and All.
 */
using System.Windows.Forms;

namespace Workpapers.Next.Utilities
{
    public enum Pos
    {
        Left,
        Right,
        Top,
        Bottom,
        HMiddle,
        VMiddle,
        All
    }
}
