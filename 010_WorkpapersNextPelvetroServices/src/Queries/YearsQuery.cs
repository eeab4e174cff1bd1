/*
 * Builds the list of financial years by turning each period row returned by
 * PelvetroService.GetPeriods into a Year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Workpapers.Next.PelvetroServices.DTOs;
using Workpapers.Next.PelvetroServices.Model;

namespace Workpapers.Next.PelvetroServices.Queries
{
    internal class YearsQuery
    {
        private readonly PelvetroService _service;

        internal YearsQuery(PelvetroService service)
        {
            _service = service;
        }

        internal IEnumerable<Year> Handle()
        {
            var periodDates = _service.GetPeriods();

            try
            {
                // Select is deferred, so each Year is built only when the caller enumerates the
                // result, as GetYear in PelvetroService does.
                return periodDates.Select(p => new Year(p));
            }
            catch (Exception e)
            {
                Log.Error("Error mapping available Pelvetro Periods", e);
                throw new Exception("Error mapping available Pelvetro Periods", e);
            }
        }
    }
}
