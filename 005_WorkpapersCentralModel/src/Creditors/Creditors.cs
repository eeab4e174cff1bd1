/*
 * Models creditor balances. Each CreditorBalance adds Money amounts to a running Balance and to
 * one of four ageing bands. Creditors groups the balances with a Total that is set separately.
 */
using System.Collections.Generic;
using Workpapers.Central.Model.Base;
using Workpapers.Central.Model.Common;

namespace Workpapers.Central.Model.Creditors
{
    public class CreditorBalance : IModel
    {
        public string Detail { get; set; }

        public Money Balance { get; set; }

        public Money GST { get; set; }

        public string Reference { get; set; }

        public Money Band30Days { get; set; }
        public Money Band60Days { get; set; }
        public Money Band90Days { get; set; }
        public Money Band90PlusDays { get; set; }

        /// <summary>
        /// ageDays 45 goes to Band60Days, 90 goes to Band90Days and 91 to Band90PlusDays, while
        /// zero or negative ages fall into Band30Days. On the first call, Balance and the band hold
        /// the caller's own Money instance, and later calls replace them with new sums.
        /// </summary>
        public void AddMoney(Money money, int ageDays)
        {
            Balance = Balance == null ? money : Balance + money;

            if(ageDays <= 30)
            {
                Band30Days = Band30Days == null ? money : Band30Days + money;
            }
            else if(ageDays <= 60)
            {
                Band60Days = Band60Days == null ? money : Band60Days + money;
            }
            else if (ageDays <= 90)
            {
                Band90Days = Band90Days == null ? money : Band90Days + money;
            }
            else
            {
                Band90PlusDays = Band90PlusDays == null ? money : Band90PlusDays + money;
            }
        }
    }

    public class Creditors : IModel
    {
        public Money Total { get; set; }

        public List<CreditorBalance> Balances { get; set; }
    }
}
