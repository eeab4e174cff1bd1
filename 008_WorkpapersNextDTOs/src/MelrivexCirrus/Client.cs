/*
 * A minimal client record: a Guid id with a code and a name.
 */
using System;

namespace Workpapers.Next.DTOs.MelrivexCirrus
{
    public class Client
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
