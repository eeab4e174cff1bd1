/*
 * Pairs a document id with a title.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Workpapers.Next.DTOs.Binders
{
    public class DataverseUpdateDocumentModel
    {
        public Guid Id { get; set; }

        public string Title { get; set; }
    }
}
