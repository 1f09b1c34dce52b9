/*
 * Declares the dumper, record, command-runner and factory contracts, plus the xref type codes
 * shared by the dumpers.
 */
namespace AutoCAD.XrefDumper;


public interface IXrefDumper
{
    IAsyncEnumerable<IXrefInfo> GetXrefsAsync(string filePath, CancellationToken cancellationToken);
}

public interface IXrefInfo
{
    // File path
    string Path { get; }

    /// <summary>
    /// The type of Xref
    /// </summary>
    XrefType Type { get; }

    /// <summary>
    /// If present specifies the reference (Handle) of the Xref
    /// </summary>
    string? XrefId { get; }

    bool? IsOverlay { get; }

    bool? IsTrueTypeFont { get; }
}
public interface IParseCommandOutput {

    IAsyncEnumerable<string> RunAsync(string command, CancellationToken cancellationToken);
}
/// <summary>
/// DwgFile starts at 1, so the default value 0 has no name. Counting restarts at
/// InventorDrawingFile = 1000, giving Layout 1001 through CalloutBlock 1004.
/// </summary>
public enum XrefType {
    DwgFile = 1,
    ImageFile,
    FontFile,
    PlotCfgFile,
    PlotStyleTableFile,
    FontMapFile,
    DGNUnderlayFile,
    DWFUnderlayFile,
    PDFUnderlayFile,
    MaterialTextureFile,
    PhotometricWebFile,
    DGNUnderlayDependentFile,
    DwsFile,
    DataLinkFile,
    ThirdPartyAddedFile,
    InventorDrawingFile = 1000,
    Layout,
    AltPageSetup,
    DefDwtLayout,
    CalloutBlock,
}
public interface IXrefDumperFactory {
    IXrefDumper GetXrefDumper(string filePath);
}
