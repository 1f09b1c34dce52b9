namespace AutoCAD.XrefDumper
{
    using System.IO.Abstractions;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;

    /// <summary>
    /// Dumps the references of a sheet set (.dst). The same tool reads sheet sets and prints the
    /// same lines, whose types are the second group of <see cref="XrefType"/> (Layout,
    /// AltPageSetup, DefDwtLayout, CalloutBlock), so the drawing dumper's command, parsing and
    /// .xrefdump writing serve as they are.
    /// </summary>
    internal class DstXrefDumper(IOptions<XrefDumperOptions> options, IParseCommandOutput commandRunner, IFileSystem fs, ILogger<DstXrefDumper> logger)
        : DwgXrefDumper(options, commandRunner, fs, logger)
    {
    }
}
