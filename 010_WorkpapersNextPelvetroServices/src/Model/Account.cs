/*
 * Holds one chart-of-accounts entry and derives a one-letter class from its numeric code, which
 * the trial balance uses to group accounts. FullAccountCode joins the code and sub-code with a
 * slash. Class maps code ranges to a letter and falls back to the chart areas, and IsBalanceSheet
 * is built on top of Class.
 */
using System;

namespace Workpapers.Next.PelvetroServices.Model
{
    public class Account
    {
        [System.ComponentModel.Description("Account Code")]
        internal long AccountCode { get; set; }

        [System.ComponentModel.Description("Account SubCode")]
        internal string AccountSubCode { get; set; }

        [System.ComponentModel.Description("Account Type")]
        internal string AccountType { get; set; }

        [System.ComponentModel.Description("Account Title")]
        internal string AccountTitle { get; set; }

        [System.ComponentModel.Description("Major Chart Area")]
        internal string MajorChartArea { get; set; }

        [System.ComponentModel.Description("Minor Chart Area")]
        internal string MinorChartArea { get; set; }

        [System.ComponentModel.Description("Expected Sign")]
        internal string ExpectedSign { get; set; }

        /// <summary>
        /// The sub-code is appended only when it has visible text: code 610 with sub-code "20"
        /// gives "610/20", while sub-code " " gives just "610".
        /// </summary>
        internal string FullAccountCode
        {
            get
            {
                if (string.IsNullOrWhiteSpace(AccountSubCode))
                {
                    return AccountCode.ToString();
                }
                return $"{AccountCode}/{AccountSubCode}";
            }
        }

        /// <summary>
        /// Ranges are inclusive and do not overlap, so at most one matches; codes below 30 or above
        /// 971 fall through. For example, 650 returns "A"; 5 with MajorChartArea "A" returns "C"; 5
        /// otherwise returns MinorChartArea, which may be any string or null.
        /// </summary>
        internal string Class
        {
            get
            {
                if (AccountCodeBetween(30, 73))
                {
                    return "R"; //Revenue
                }
                if (AccountCodeBetween(74,99))
                {
                    return "E"; //Expense
                }
                if (AccountCodeBetween(100, 129))
                {
                    return "R"; //Revenue
                }
                if (AccountCodeBetween(130, 169))
                {
                    return "E"; //Expense
                }
                if (AccountCodeBetween(170, 239))
                {
                    return "R"; //Revenue
                }
                if (AccountCodeBetween(240, 498))
                {
                    return "E"; //Expense
                }
                if (AccountCodeBetween(499, 639))
                {
                    return "C"; //Capital
                }
                if (AccountCodeBetween(640, 869))
                {
                    return "A"; //Assets
                }
                if (AccountCodeBetween(870, 971))
                {
                    return "L"; //Liabilities
                }
                if (MajorChartArea == "A")
                {
                    return "C"; //Capital for everything else
                }

                return MinorChartArea;
            }

        }

        /// <summary>
        /// Each Class read reruns the range checks. A code outside the ranges counts as balance
        /// sheet only if its fallback yields A, L or C.
        /// </summary>
        internal bool IsBalanceSheet => Class == "A" || Class == "L" || Class == "C";

        public override string ToString()
        {
            return $"{AccountCode} {AccountSubCode} {AccountTitle}";
        }

        /// <summary>
        /// Both bounds are inclusive: AccountCodeBetween(74, 99) is true for 74 and for 99.
        /// </summary>
        public bool AccountCodeBetween(int start, int end)
        {
            return AccountCode >= start && AccountCode <= end;
        }
    }
}
