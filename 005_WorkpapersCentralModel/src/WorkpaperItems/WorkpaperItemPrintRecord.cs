/*
 * Holds workpaper item details as text fields for printing, and WorkpaperItemPrintRecords wraps a
 * list of these records as one model.
 */
using System;
using System.Collections.Generic;
using Workpapers.Central.Model.Base;

namespace Workpapers.Central.Model.WorkpaperItems
{
    public class WorkpaperItemPrintRecord : IModel
    {
        public string Type { get; set; }
        public string AttentionOf { get; set; }
        public string Status { get; set; }
        public string SheetId { get; set; }
      
        public string Range { get; set; }
      
        public string Worksheet { get; set; }
   
        public string Title { get; set; }
  
        public string Detail { get; set; }
    
        public string Author { get; set; }
    
        /// <summary>
        /// Nullable, so a record can carry no date.
        /// </summary>
        public DateTime? Date { get; set; }
    }

    public class WorkpaperItemPrintRecords : IModel
    {
        /// <summary>
        /// Not initialised here, so it is null until it is set.
        /// </summary>
        public List<WorkpaperItemPrintRecord> Items { get; set; }

    }
}
