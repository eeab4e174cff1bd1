/*
 * Describes a data source by its name, by its type (given both as an int id and as a SourceType
 * object) and by its API kind.
 */
using System;
using System.ComponentModel;

namespace Workpapers.Next.DTOs.MelrivexCirrus
{
    public class Source
    {
        public Guid Id { get; set; }
        public int SourceTypeId { get; set; }
        public SourceType SourceType { get; set; }
        public CirrusApiType ApiType { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// None is 0 and so is the default. It and three other members carry DescriptionAttribute
    /// labels, while Xero, Class and Transactions have none.
    /// </summary>
    public enum CirrusApiType
    {
        [Description("")]
        None = 0,

        [Description("MYOB AccountRight Live")]
        MyobAccountRightLive = 1,

        [Description("MYOB Essentials")]
        MyobEssentials = 2,

        Xero = 3,

        [Description("Quickbooks Online")]
        QuickbooksOnline = 4,

        Class = 5,

        Transactions = 6
    }
}
