/*
 * Holds one rental property's details, its ownership split, and its income and expense lines. Each
 * line is a Money value carrying both a current and a prior-year amount.
 */
using System;
using System.Collections.Generic;
using Workpapers.Central.Model.Base;
using Workpapers.Central.Model.Common;

namespace Workpapers.Central.Model.Rental
{
    public class Rental : IModel
    {
        public string PropertyName { get; set; }
        public Address Address { get; set; }
        public DateTime DateFirstRented { get; set; }
        public int NumberOfWeeksRented { get; set; }
        /// <summary>
        /// Each entry gives one Entity's percentage share of the property.
        /// </summary>
        public List<PercentDistribution> Distribution { get; set; }

        public Money GrossRent { get; set; }
        public Money OtherIncome { get; set; }

        public Money Advertising { get; set; }
        public Money BankCharges { get; set; }
        public Money BodyCorporate { get; set; }
        public Money BorrowingExpenses { get; set; }
        public Money Cleaning { get; set; }
        public Money Rates { get; set; }
        public Money Depreciation { get; set; }
        public Money Gardening { get; set; }
        public Money Insurance { get; set; }
        public Money Interest { get; set; }
        public Money LandTax { get; set; }
        public Money Legal { get; set; }
        public Money PestControl { get; set; }
        public Money PropertyAgent { get; set; }
        public Money Repairs { get; set; }
        public Money CapitalWorks { get; set; }
        public Money Travel { get; set; }
        public Money WaterCharges { get; set; }
        public Money Sundry { get; set; }
        /// <summary>
        /// TotalExpenses and NetIncome are plain settable values. Nothing in this class derives
        /// them from the income and expense lines, so whatever fills the model must keep them
        /// consistent.
        /// </summary>
        public Money TotalExpenses { get; set; }
        public Money NetIncome { get; set; }
    }
}
