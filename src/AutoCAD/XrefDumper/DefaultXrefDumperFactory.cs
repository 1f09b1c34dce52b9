/*
 * Chooses the xref dumper for a file from its extension, resolving keyed IXrefDumper services from
 * the dependency injection container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace AutoCAD.XrefDumper;
internal class DefaultXrefDumperFactory(IServiceProvider serviceProvider) : IXrefDumperFactory
{
    public IXrefDumper GetXrefDumper(string filePath)
    {
        // Lowercasing makes the match case-insensitive, so "Plan.DWG" maps to the "dwg" key, and a
        // path with no extension falls to the default case.
        string extension = Path.GetExtension(filePath).ToLower();
        switch (extension)
        {
            case ".dwg":
            case ".dxf":
            case ".dwt":
                // The .dwg, .dxf and .dwt formats share one service, and GetRequiredKeyedService
                // throws if that key was never registered.
                return serviceProvider.GetRequiredKeyedService<IXrefDumper>("dwg");
            case ".dst":
                return serviceProvider.GetRequiredKeyedService<IXrefDumper>("dst");
            default:
                throw new ArgumentException("Unsupported file type");
        }
    }
}
