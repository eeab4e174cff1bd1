/*
 * AccountTypeLightDto gives an account type's id, name, classification and generic flag.
 * AccountTypeDto adds a movement flag and a list of template categories.
 */
using Workpapers.Next.DTOs.Enums;
using System.Collections.Generic;


namespace Workpapers.Next.DTOs.Workpapers
{
    public class AccountTypeLightDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Classification Classification { get; set; }
        public bool IsGeneric { get; set; }
    }
    public class AccountTypeDto : AccountTypeLightDto
    {
        public bool IsMovement { get; set; }
        public List<TemplateCategory> Categories { get; set; }
    }
}
