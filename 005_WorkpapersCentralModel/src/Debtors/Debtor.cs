/*
 * Models debtor balances. Each DebtorBalance adds Money amounts to a running Balance and to one of
 * four ageing bands. Debtors groups the balances with a Total that is set separately.
 */
using System.Collections.Generic;
using Workpapers.Central.Model.Base;
using Workpapers.Central.Model.Common;

namespace Workpapers.Central.Model.Debtors
{
    public class DebtorBalance : IModel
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
        /// Band limits are inclusive: ageDays 30 goes to Band30Days and 31 to Band60Days, and
        /// anything over 90 goes to Band90PlusDays. A null Balance or band takes the passed
        /// instance itself rather than a copy, and later adds create new Money objects.
        /// </summary>
        public void AddMoney(Money money, int ageDays)
        {
            Balance = Balance == null ? money : Balance + money;

            if (ageDays <= 30)
            {
                Band30Days = Band30Days == null ? money : Band30Days + money;
            }
            else if (ageDays <= 60)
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

    public class Debtors : IModel
    {
        public Money Total { get; set; }

        public List<DebtorBalance> Balances { get; set; }
    }
}
