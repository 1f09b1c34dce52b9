/*
 * Holds one parsed xref as an immutable record with a readable string form.
 */
namespace AutoCAD.XrefDumper;

internal class XrefInfo: IXrefInfo {
    public required string Path { get; init; } 
    public required XrefType Type { get; init; }
    public string? XrefId { get ; init; }
    public bool? IsOverlay { get; init; }
    public bool? IsTrueTypeFont { get; init; }
    public override string ToString()
    {
        string res = "type:" + Type.ToString();
        res += ", path:" + Path;
        // Optional parts appear only when set, e.g. "(type:DwgFile, path:a.dwg, isOverlay:True)".
        if(!string.IsNullOrEmpty(XrefId)) res += ", xrefId:" + XrefId;
        if (IsOverlay != null) res +=  $", isOverlay:{IsOverlay.Value}";
        if (IsTrueTypeFont != null) res +=  $", isTrueTypeFont:{IsTrueTypeFont.Value}";
        return "(" + res + ")";
    }
    
}
