/*
 * Records one import run: when it ran, whether it is archived, and the source, binder and user
 * involved. ImportRunDto extends the light form with the source summary and the run's journals.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Journals;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Workpapers.SourceData
{
    public class ImportRunLightDto
    {
        public Guid Id { get; set; }
        public DateTime TimeRun { get; set; }
        public bool Archived { get; set; }
        public Guid SourceId { get; set; }
        public Guid BinderId { get; set; }
        public UserUltraLightDto User { get; set; }
    }

    public class ImportRunDto : ImportRunLightDto
    {
        public SourceLightDto Source { get; set; }
        public List<JournalLightDto> Journals { get; set; }
    }
}
