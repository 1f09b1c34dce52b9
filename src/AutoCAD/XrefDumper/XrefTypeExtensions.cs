namespace AutoCAD.XrefDumper;

/// <summary>
/// Maps the dumping tool's type codes to XrefType and back; the two directions are not exact
/// inverses.
/// </summary>
internal static class XrefTypeExtensions
{
    /// <summary>
    /// Returns null for any unlisted code, so callers must handle unknown types rather than expect
    /// an exception.
    /// </summary>
    public static XrefType? FromString(string typeString)
    {
        // Negative codes carry the overlay or loaded-font flag in the sign and fold into the same
        // kind as their positive code, so "-1" and "1" both give DwgFile.
        return typeString switch
        {
            "-1" => XrefType.DwgFile,
            "-3" => XrefType.FontFile,
            "1" => XrefType.DwgFile,
            "2" => XrefType.ImageFile,
            "3" => XrefType.FontFile,
            "4" => XrefType.PlotCfgFile,
            "5" => XrefType.PlotStyleTableFile,
            "6" => XrefType.FontMapFile,
            "7" => XrefType.DGNUnderlayFile,
            "8" => XrefType.DWFUnderlayFile,
            "9" => XrefType.PDFUnderlayFile,
            "10" => XrefType.MaterialTextureFile,
            "11" => XrefType.PhotometricWebFile,
            "12" => XrefType.DGNUnderlayDependentFile,
            "13" => XrefType.DwsFile,
            "14" => XrefType.DataLinkFile,
            "15" => XrefType.ThirdPartyAddedFile,
            "InventorDrawing" => XrefType.InventorDrawingFile,
            "Layout" => XrefType.Layout,
            "AltPageSetup" => XrefType.AltPageSetup,
            "DefDwtLayout" => XrefType.DefDwtLayout,
            "CalloutBlock" => XrefType.CalloutBlock,
            _ => null
        };
    }

    /// <summary>
    /// Never yields a negative code: DwgFile gives "1" and FontFile gives "3", so the overlay and
    /// loaded-font flags do not round-trip. A value outside the listed members throws
    /// SwitchExpressionException.
    /// </summary>
    public static string ToString(this XrefType xrefType)
    {
        return xrefType switch
        {
            XrefType.DwgFile => "1",
            XrefType.ImageFile => "2",
            XrefType.FontFile => "3",
            XrefType.PlotCfgFile => "4",
            XrefType.PlotStyleTableFile => "5",
            XrefType.FontMapFile => "6",
            XrefType.DGNUnderlayFile => "7",
            XrefType.DWFUnderlayFile => "8",
            XrefType.PDFUnderlayFile => "9",
            XrefType.MaterialTextureFile => "10",
            XrefType.PhotometricWebFile => "11",
            XrefType.DGNUnderlayDependentFile => "12",
            XrefType.DwsFile => "13",
            XrefType.DataLinkFile => "14",
            XrefType.ThirdPartyAddedFile => "15",
            XrefType.InventorDrawingFile => "InventorDrawing",
            XrefType.Layout => "Layout",
            XrefType.AltPageSetup => "AltPageSetup",
            XrefType.DefDwtLayout => "DefDwtLayout",
            XrefType.CalloutBlock => "CalloutBlock"
        };
    }

    /// <summary>
    /// Determines whether the provided type string represents an overlay type.
    /// </summary>
    /// <param name="typeString">The type string to evaluate.</param>
    /// <returns>
    /// <see langword="true"/> if the string corresponds to the "overlay" type ("-1");  
    /// <see langword="false"/> if it corresponds to the "attachment" type ("1");  
    /// <see langword="null"/> if the string does not match either type.
    /// </returns>
    public static bool? IsOverlayType(string typeString)
    {
        // Only "-1" and "1" count; reading the sign of other codes would give wrong answers for
        // fonts.
        return typeString switch
        {
            "-1" => true, // Overlay
            "1" => false, // Attachment
            _ => null    // Not an xref
        };
    }

    /// <summary>
    /// Determines whether the provided type string represents a TrueType font.
    /// </summary>
    /// <param name="typeString">The type string to evaluate.</param>
    /// <returns>
    /// <see langword="true"/> if the string corresponds to a loaded TrueType font type ("-3");  
    /// <see langword="false"/> if it corresponds to an unloaded TrueType font type ("3");  
    /// <see langword="null"/> if the string does not match either type.
    /// </returns>
    public static bool? IsTrueTypeFontType(string typeString)
    {
        // Only "-3" and "3" count here, so "-1" returns null even though it is negative.
        return typeString switch
        {
            "-3" => true,  // Loaded TrueType font
            "3" => false, // Unloaded TrueType font
            _ => null    // Not a TrueType font
        };
    }
}
