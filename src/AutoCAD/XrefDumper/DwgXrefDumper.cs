/*
 * Runs an external dumper command on one drawing and streams the xref records parsed from its
 * output. GetXrefsAsync builds the command line from the options and reads output lines from the
 * command runner one at a time. Each line is parsed with TryParseXrefInfo against the generated
 * pattern, and lines that do not match are skipped. Every line read is kept and written next to
 * the input file when enumeration ends, including when it fails.
 */
namespace AutoCAD.XrefDumper
{
    using System.IO.Abstractions;
    using System.Runtime.CompilerServices;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;
    using System.Runtime.ExceptionServices;
    using System.Text.RegularExpressions;

    internal partial class DwgXrefDumper : IXrefDumper
    {
        private IParseCommandOutput commandRunner;
        private ILogger<DwgXrefDumper> logger;
        private IFileSystem fs;

        private XrefDumperOptions options;

        public DwgXrefDumper(IOptions<XrefDumperOptions> options, IParseCommandOutput commandRunner, IFileSystem fs, ILogger<DwgXrefDumper> logger)
        {
            this.commandRunner = commandRunner;
            this.logger = logger;
            this.fs = fs;
            this.options = options.Value;
        }

        /// <summary>
        /// Matches lines such as "(type:DwgFile, path:a.dwg, xrefid:1A)". The lazy path group stops
        /// before an optional ", xrefid:" part. Without that part, the path runs to the closing
        /// parenthesis.
        /// </summary>
        [GeneratedRegex(@"^\(type:(?<type>-?\w+)\s*,\s*path:(?<path>.*?)(?:,\s*xrefid:(?<xrefId>.*))?\)$")]
        private static partial Regex Pattern();

 /// <summary>
 /// Returns null when the line does not match or when FromString yields no type. A blank xrefid
 /// becomes null. The overlay and font flags are taken from the raw type text, not from the parsed
 /// enum.
 /// </summary>
 private static IXrefInfo? TryParseXrefInfo(string output)
        {
            var match = Pattern().Match(output);
            if (!match.Success) return null;

        var typeStr = match.Groups["type"].Value;
        var path = match.Groups["path"].Value;
        var xrefIdGroup = match.Groups["xrefId"];
        var xrefId = xrefIdGroup.Success && !string.IsNullOrWhiteSpace(xrefIdGroup.Value)
            ? xrefIdGroup.Value
            : null;

        var type = XrefTypeExtensions.FromString(typeStr);
        if (type is null) return null;

            var trueType = XrefTypeExtensions.IsTrueTypeFontType(typeStr);
            var overlay = XrefTypeExtensions.IsOverlayType(typeStr);
        
        return new XrefInfo
        {
            Type = type.Value,
            Path = path,
            XrefId = xrefId,
            IsOverlay = overlay,
            IsTrueTypeFont = trueType
        };
        }

        public async IAsyncEnumerable<IXrefInfo> GetXrefsAsync(string filePath, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            var outputLog = new List<string>();
            
            // outputLog is declared before the try so that the finally block can write it.
            try {
                // Quotes are stripped so the path can be wrapped in exactly one pair of quotes,
                // e.g. "C:\a b.dwg" with quotes becomes C:\a b.dwg before wrapping.
                var unquotedPath = filePath?.Replace("\"", string.Empty);
                var cmd = $"\"{options.XrefDumperPath}\" /s \"{unquotedPath}\" /manifest /skipFonts" +
                    (options.ExtractInventorDrawings ? " /extractInventorDrawing" : "" );

                // The enumerator is driven by hand because C# forbids yield return inside a try
                // block that has a catch clause. Only MoveNextAsync is guarded, and its exception
                // is held until the loop ends.
                await using IAsyncEnumerator<string> enumerator = commandRunner.RunAsync(cmd, cancellationToken).GetAsyncEnumerator(cancellationToken);
                Exception? fatalException = null;
                while (true) {
                    try {
                        if (!await enumerator.MoveNextAsync()) break;
                    }
                    catch (Exception ex) {
                        fatalException = ex;
                        break;
                    }
                    var output = enumerator.Current;
                    outputLog.Add(output);

                    var res = TryParseXrefInfo(output);
                    if (res is null) {
                        logger.LogTrace("Ignoring output line {output}.", output);
                        continue;
                    }
                    yield return res;
                }
                // Rethrows the stored exception with its original stack trace. Records already
                // yielded stay with the caller.
                if (fatalException is not null) ExceptionDispatchInfo.Capture(fatalException).Throw();
            }
            finally
            {
                // The log is written only if at least one line was read. It goes to the input path
                // plus ".xrefdump", e.g. a.dwg.xrefdump. This also runs when the caller disposes
                // the enumeration early.
                if (outputLog.Count > 0) {
                    fs.File.WriteAllLines(filePath + ".xrefdump", outputLog);
                }
            }



        }

        
    }
}
