/*
 * Input shapes for worksheets: an update gives the sheet name and the key values to create, and a
 * create also names the binder.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Worksheets
{
    public class WorksheetCreateModel : WorksheetUpdateModel
    {
        public Guid BinderId { get; set; }
    }

    public class WorksheetUpdateModel
    {
        public string SheetName { get; set; }
        public List<KeyValueCreateModel> KeyValues { get; set; }
    }
}
