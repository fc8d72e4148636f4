namespace libProperties2.PropertiesTabLocalization
{
    /// <summary>
    /// Numeric keys into the caption table. The values are explicit, so a new id goes before eLast
    /// and takes the next number.
    /// </summary>
    public enum StringId
    {
        eGraphSettings = 0,
        eFillEffects = 1,
        eLineStyle = 2,
        eTextStyle = 3,
        eObjectAnimation = 4,
        eShowNumbers = 5,
        eVerticalLines = 6,
        eHorizontalLines = 7,
        eShowPointLabels = 8,
        eTitle = 9,
        eLabel = 10,
        eTransparencyDragger = 11,
        eThickness = 12,
        eStart = 13,
        eEnd = 14,
        eStep = 15,
        eNoFill = 16,
        eSolidFill = 17,
        eFadeCheckBox = 18,
        eFadeComboBox = 19,
        eObjAnimationType = 20,
        eObjAnimationDirection = 21,
        eObjAnimationSpeed = 22,
        eObjAnimationOccurs = 23,
        eObjAnimationRepeats = 24,
        eLineSpacing = 25,
        eAddSpacing = 26,
        eGradientFill = 27,
        eColorOne = 28,
        eColorTwo = 29,
        eStyle = 30,
        eHorizontal = 31,
        eVertical = 32,
        eForwardDiagonal = 33,
        eBackwardDiagonal = 34,
        eParagraphStyle = 35,
        eFontStyle = 36,
        eImageFill = 37,
        eColour = 38,
        ePattern = 39,
        eDefaultPattern = 40,
        eCustomStampImage = 41,
        eSelectObject = 42,
        eBrowse = 43,
        ePatternFill = 44,
        eForegroundColorString = 45,
        eBackgroundColorString = 46,
        eIncreaseTransparencyTooltip = 47,
        eDecreaseTransparencyTooltip = 48,
        eKeepImageSize = 49,
        eScaleImageToFit = 50,
        eSaveToolButton = 51,
        /// <summary>
        /// eLast sits one past the final real id and equals the number of real ids, 52.
        /// </summary>
        eLast = 52,
    }
}
