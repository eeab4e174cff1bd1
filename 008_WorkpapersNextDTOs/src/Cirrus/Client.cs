/*
 * Client reference holding its identifier, short code and name.
 */
using System;

namespace Workpapers.Next.DTOs.Cirrus
{
    public class Client
    {
        public Guid Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
