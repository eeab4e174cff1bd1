using System;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Workpapers;

namespace Workpapers.Next.Model
{
    public class StatusLog
    {
        private LogType _LogType;
        
        public static StatusLog CreateStatusUpdateLog(WorkpaperRecord record, string newStatus, string username)
        {
            // UniqueRef joins Links and Ref with an underscore, in the same form as
            // WorkpaperRecord.UniqueRef.
            return new StatusLog
            {
                WorkpaperType = record.WPType,
                UniqueRef = $"{record.Links}_{record.Ref}",
                Status = newStatus,
                UpdatedBy = username,
                UpdatedTime = DateTime.Now,
                LogType = LogType.StatusUpdate,
            };
        }
        
        public WorkpaperType WorkpaperType { get; set; }
        public ReferenceType ReferenceType => ReferenceTypeMethods.GetRefFromType(WorkpaperType);
        public string UniqueRef { get; set; }
        public string Status { get; set; }
        public string Description
        {
            get
            {
                switch (LogType)
                {
                    case LogType.Created:
                        return ReferenceType != ReferenceType.Worksheet
                            ? $"Created {WorkpaperType.GetDescription().ToLower()} workpaper"
                            : "Created/linked to workpaper";
                    case LogType.StatusUpdate:
                        return $"Updated status to {Status}";
                    case LogType.Post:
                        // Post entries show their Content as is. Any other log type gives a null
                        // Description.
                        return Content;
                }

                return null;
            }
        }
        public string UpdatedBy { get; set; }
        [PropertyDataType(DataType.DateTime)] public DateTime UpdatedTime { get; set; }
        public LogType LogType
        {
            get => AppState.StarterVersion < new Version("1.4.0.0")
                ? !Created ? LogType.StatusUpdate : LogType.Created
                : _LogType;
            set
            {
                if (AppState.StarterVersion < new Version("1.4.0.0")) Created = value == LogType.Created;
                _LogType = value;
            }
        }
        public bool Created { get; set; }
        public string Content { get; set; }

        public string DisplayTime
        {
            get
            {
                // Examples: an entry from today shows "3:05pm", and one from yesterday shows
                // "Yesterday at 3:05pm". One from two to six days back shows its weekday, as in
                // "Monday at 3:05pm", and older ones show "March 4 at 3:05pm". An unset time gives
                // null.
                if (UpdatedTime == default) return null;
                if (UpdatedTime.Date == DateTime.Today.Date)
                    return UpdatedTime.ToString("h:mmtt").ToLower();
                if ((DateTime.Today.Date - UpdatedTime.Date).TotalDays == 1)
                    return $"Yesterday at {UpdatedTime.ToString("h:mmtt").ToLower()}";
                if ((DateTime.Today.Date - UpdatedTime.Date).TotalDays < 7)
                    return $"{UpdatedTime.ToString("dddd")} at {UpdatedTime.ToString("h:mmtt").ToLower()}";

                return $"{UpdatedTime.ToString("MMMM d")} at {UpdatedTime.ToString("h:mmtt").ToLower()}";
            }
        }
    }
}
