/*
 * Runs the library end to end: each test writes a text file into its own temp folder, builds an
 * IXrefDumper through AddXrefDumper with the tool path set to the stubs/xrefdumper tool, and
 * collects the yielded records and any exception through Dump. Assertions then check the records,
 * the .xrefdump file written beside the input, and how errors and cancellation reach the caller.
 */
using System.Runtime.CompilerServices;

using AutoCAD.XrefDumper;

using Microsoft.Extensions.DependencyInjection;

namespace XrefDumper.Tests;

/// <summary>
/// Runs the library as a caller does, through AddXrefDumper and the real CommandRunner, with
/// stubs/xrefdumper standing in for the dumping tool.
/// </summary>
public class XrefDumperTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh temp folder and input
    /// files never collide.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("xrefdumper").FullName;

    /// <summary>
    /// CallerFilePath fills in this source file's path at compile time, so the tool is found from
    /// the test project's directory whatever the working directory is.
    /// </summary>
    private static string Tool([CallerFilePath] string source = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source)!, "../../stubs/xrefdumper"));

    /// <summary>
    /// Writes the text drawing the stand-in reads, dumps it, and returns the records yielded
    /// and the exception that ended the dump, if any.
    /// </summary>
    private async Task<(List<IXrefInfo> Records, Exception? Error)> Dump(string name, string lines,
        bool inventor = false, CancellationToken cancellationToken = default)
    {
        string file = Path.Combine(folder, name);
        File.WriteAllText(file, lines);
        var dumper = new ServiceCollection().AddXrefDumper()
            .Configure<XrefDumperOptions>(options =>
            {
                options.XrefDumperPath = Tool();
                options.ExtractInventorDrawings = inventor;
            })
            .BuildServiceProvider().GetRequiredService<IXrefDumper>();
        var records = new List<IXrefInfo>();
        try
        {
            // Records are added as they arrive, so when the enumeration throws, the list still
            // holds everything yielded before the failure.
            await foreach (var xref in dumper.GetXrefsAsync(file, cancellationToken)) records.Add(xref);
        }
        catch (Exception ex)
        {
            return (records, ex);
        }
        return (records, null);
    }

    [Fact]
    public async Task DumpsADrawingsReferencesAndWritesTheRawOutputBesideIt()
    {
        // Each line is a tab-separated type, path and optional xref id; the records keep types 1
        // and -1 as DwgFile (not overlay and overlay) and type 2 as ImageFile, while type 99 is
        // written to the dump but not yielded.
        var (records, error) = await Dump("site plan.dwg",
            "1\txrefs/a b.dwg\t1F\n-1\tb.dwg\n3\tromans.shx\n99\tx.bin\n2\tlogo.png\n");

        Assert.Null(error);
        Assert.Collection(records,
            r => Assert.Equal((XrefType.DwgFile, "xrefs/a b.dwg", "1F", false), (r.Type, r.Path, r.XrefId, r.IsOverlay)),
            r => Assert.Equal((XrefType.DwgFile, "b.dwg", null, true), (r.Type, r.Path, r.XrefId, r.IsOverlay)),
            r => Assert.Equal((XrefType.ImageFile, "logo.png", null, null), (r.Type, r.Path, r.XrefId, r.IsOverlay)));
        string file = Path.Combine(folder, "site plan.dwg");
        // The dump opens with a Dumping header naming the full input path, followed by the tool's
        // lines in order.
        Assert.Equal(new[]
        {
            "Dumping " + file,
            "(type:1, path:xrefs/a b.dwg, xrefid:1F)",
            "(type:-1, path:b.dwg)",
            "(type:99, path:x.bin)",
            "(type:2, path:logo.png)",
        }, File.ReadAllLines(file + ".xrefdump"));
    }

    [Fact]
    public async Task ExtractsInventorDrawingsWhenAskedTo()
    {
        // The InventorDrawing line is expected as a record here because ExtractInventorDrawings is
        // set.
        var (records, error) = await Dump("part.dwg", "InventorDrawing\tparts/base.idw\n", inventor: true);

        Assert.Null(error);
        var record = Assert.Single(records);
        Assert.Equal((XrefType.InventorDrawingFile, "parts/base.idw"), (record.Type, record.Path));
    }

    [Fact]
    public async Task DumpsASheetSetsReferences()
    {
        var (records, error) = await Dump("Sheets.DST",
            "Layout\ta.dwg\nAltPageSetup\tb.dwt\nDefDwtLayout\tc.dwt\nCalloutBlock\td.dwg\n");

        Assert.Null(error);
        Assert.Equal(new[] { XrefType.Layout, XrefType.AltPageSetup, XrefType.DefDwtLayout, XrefType.CalloutBlock },
            records.Select(r => r.Type));
    }

    [Fact]
    public async Task RefusesAnUnsupportedFile()
    {
        // A .txt input is rejected with an ArgumentException before any record is yielded.
        var (records, error) = await Dump("notes.txt", "1\ta.dwg\n");

        Assert.Empty(records);
        Assert.Equal("Unsupported file type", Assert.IsType<ArgumentException>(error).Message);
    }

    [Fact]
    public async Task AFailingToolYieldsWhatItPrintedThenThrowsAndTheDumpIsWritten()
    {
        // The second line is not a reference, so the tool exits with code 1; the record before it
        // is still yielded, and the .xrefdump is written anyway.
        var (records, error) = await Dump("broken.dwg", "1\ta.dwg\nnot a reference\n");

        Assert.Equal("a.dwg", Assert.Single(records).Path);
        Assert.Contains("exited with code 1", Assert.IsType<InvalidOperationException>(error).Message);
        Assert.Equal(2, File.ReadAllLines(Path.Combine(folder, "broken.dwg.xrefdump")).Length);
    }

    [Fact]
    public async Task ACancelledDumpThrowsAndYieldsNoRecord()
    {
        // A token that is already cancelled stops the dump before any record is yielded.
        var (records, error) = await Dump("site.dwg", "1\ta.dwg\n", cancellationToken: new CancellationToken(true));

        Assert.Empty(records);
        Assert.IsAssignableFrom<OperationCanceledException>(error);
        // The token given to RunAsync alone stops the tool's output too.
        var runner = new ServiceCollection().AddXrefDumper().BuildServiceProvider().GetRequiredService<IParseCommandOutput>();
        // The same kind of command is run directly through IParseCommandOutput, so the
        // cancellation check covers the runner alone.
        var lines = runner.RunAsync($"\"{Tool()}\" /s \"{Path.Combine(folder, "site.dwg")}\"", new CancellationToken(true));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(async () => { await foreach (var _ in lines) { } });
    }
}
