/*
 * Template categories grouped in numeric bands: general ones at 0 to 3, tax topics from 200 to
 * 515, Employees and Other at 700 and 900, and account headings from Assets at 1000 to Expenses at
 * 5000.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Enums
{
    public enum TemplateCategory
    {
        General = 0,
        SummaryInfo = 1,
        JobManagement = 2,
        Journals = 3,
        IncomeTax = 200,
        TaxableIncome = 210,
        CapitalGains = 220,
        Deductions = 250,
        [Description("Division 7A")] Division7A = 280,
        TaxRates = 290,
        [Description("BAS/IAS")] BASIAS = 300,
        GST = 310,
        Centerlink = 400,
        FringeBenefitsTax = 500,
        FringeBenefits = 510,
        CarBenefits = 515,
        Employees = 700,
        Other = 900,
        Assets = 1000,
        /// <summary>
        /// Sub-headings sit inside their heading's band, for example CurrentAssets 1100 and
        /// NonCurrentAssets 1500 under Assets 1000.
        /// </summary>
        CurrentAssets = 1100,
        NonCurrentAssets = 1500,
        Liabilities = 2000,
        CurrentLiabilities = 2100,
        NonCurrentLiabilities = 2500,
        Loans = 2700,
        Equity = 3000,
        MemberAccounts = 3500,
        Income = 4000,
        Expenses = 5000
    }
}
