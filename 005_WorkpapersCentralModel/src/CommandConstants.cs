/*
 * Holds the string keys naming the import commands for rental property, debtors, creditors, BAS
 * and wages data.
 */
namespace Workpapers.Central.Model
{
    public static class CommandConstants
    {
        public const string ImportRentalProperty = "Class.ImportProperty";
        public const string ImportDebtors = "ImportDebtors";
        public const string ImportCreditors = "ImportCreditors";
        public const string ImportBAS = "ImportBAS";
        public const string ImportWages = "ImportWages";
    }
}
