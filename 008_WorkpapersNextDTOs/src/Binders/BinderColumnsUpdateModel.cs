/*
 * Wraps a list of column models sent together as one update.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Binders
{
    public class BinderColumnsUpdateModel
    {
        public List<BinderColumnModel> BinderColumns { get; set; }
    }
}
