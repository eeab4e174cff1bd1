/*
 * KeyValueUpdateModel wraps fields in SettableValue so an update can tell a field that was left
 * out from one set to null; KeyValueCreateModel adds the type. KeyValueBulkValueUpdateModel sends
 * value and status changes for one binder, addressed by worksheet and named range, with an
 * optional data version and path.
 */
using System;
using System.Collections.Generic;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Worksheets
{
    public class KeyValueUpdateModel
    {
        public Guid? Id { get; set; }
        public SettableValue<string> Name { get; set; }
        public SettableValue<string> NamedRange { get; set; }
        /// <summary>
        /// A set null Value is distinct from Unset, so clearing a value can be told apart from
        /// leaving it unchanged.
        /// </summary>
        public SettableValue<decimal?> Value { get; set; }
        public SettableValue<ReconciliationStatus?> Status { get; set; }
    }

    public class KeyValueCreateModel : KeyValueUpdateModel
    {
        public KeyValueType Type { get; set; }
    }

    public class KeyValueBulkValueUpdateModel
    {
        public Guid BinderId { get; set; }
        public decimal? DataVersion { get; set; }
        public string LastKnownPath { get; set; }
        public List<KeyValueUpdateValueModel> Models { get; set; }
    }

    public class KeyValueUpdateValueModel
    {
        public Guid WorksheetId { get; set; }
        public string NamedRange { get; set; }
        public decimal? Value { get; set; }
        public ReconciliationStatus? Status { get; set; }
    }
}
