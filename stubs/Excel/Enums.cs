// Stands in for the Xl enumerations of Excel's interop assembly (Microsoft.Office.Interop.Excel),
// with Excel's own values; only the members the add-in names.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A number with no member here still casts to these enum types, as with any C# enum, but has
    /// no name, so such a value prints as a plain number.
    /// </summary>
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }

    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10, xlInsideVertical = 11, xlInsideHorizontal = 12 }

    public enum XlBuiltInDialog { xlDialogInsertHyperlink = 596 }

    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135 }

    public enum XlDVAlertStyle { xlValidAlertStop = 1, xlValidAlertWarning = 2, xlValidAlertInformation = 3 }

    public enum XlDVType { xlValidateList = 3, xlValidateCustom = 7 }

    public enum XlEnableSelection { xlNoRestrictions = 0, xlUnlockedCells = 1, xlNoSelection = -4142 }

    public enum XlFindLookIn { xlFormulas = -4123, xlValues = -4163 }

    public enum XlFormatConditionOperator { xlBetween = 1 }

    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }

    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDot = -4118, xlDouble = -4119, xlLineStyleNone = -4142 }

    public enum XlLookAt { xlWhole = 1 }

    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }

    public enum XlPasteType { xlPasteAll = -4104, xlPasteValues = -4163, xlPasteFormats = -4122, xlPasteFormulas = -4123, xlPasteFormulasAndNumberFormats = 11, xlPasteAllMergingConditionalFormats = 14 }

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }

    public enum XlSearchOrder { xlByColumns = 2 }

    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }

    public enum XlSortDataOption { xlSortNormal = 0 }

    public enum XlSortMethod { xlPinYin = 1 }

    public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }

    public enum XlSortOrientation { xlSortColumns = 1, xlSortRows = 2 }

    public enum XlYesNoGuess { xlYes = 1, xlNo = 2 }

    public enum XlUnderlineStyle { xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2, xlUnderlineStyleDouble = -4119 }
}
