/*
 * Forwards each request to whatever dumper the factory returns for that file path, so the choice
 * is made per file.
 */
namespace AutoCAD.XrefDumper;

class XrefDumper : IXrefDumper {
    private IXrefDumperFactory factory;
    public XrefDumper(IXrefDumperFactory factory) {
        this.factory = factory;
    }
    public IAsyncEnumerable<IXrefInfo> GetXrefsAsync(string filePath, CancellationToken cancellationToken)
    {
        return factory.GetXrefDumper(filePath).GetXrefsAsync(filePath, cancellationToken);
    }
}
