/*
 * Reports whether the command with the given id succeeded.
 */
using System;

namespace Workpapers.Next.DTOs.Worksheets
{
    public class CommandExecutionModel
    {
        public Guid CommandId { get; set; }
        public bool Success { get; set; }
    }
}
