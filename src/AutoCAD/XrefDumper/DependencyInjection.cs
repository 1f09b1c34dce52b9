using Microsoft.Extensions.DependencyInjection;

namespace AutoCAD.XrefDumper;

/// <summary>
/// Provides IOC extension methods for the Xref Dumper
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Provides IOC extensions for the Dwg Xref Dumper
    /// </summary>
    /// <param name="services">The service collection extension where XrefDumper stuff is added</param>
    /// <returns>The modified <see cref="IServiceCollection"/></returns>
    public static IServiceCollection AddXrefDumper(this IServiceCollection services)
    {
        // The factory that creates the concrete XrefDumper instances
        _ = services.AddSingleton<IXrefDumperFactory, DefaultXrefDumperFactory>();
        // Parsers
        _ = services.AddSingleton<IParseCommandOutput, CommandRunner>(); // exe output parser
        // Keyed registrations sit beside the unkeyed XrefDumper below, so resolving IXrefDumper
        // without a key only ever yields XrefDumper; the "dwg" and "dst" ones need the key.
        _ = services.AddKeyedSingleton<IXrefDumper, DwgXrefDumper>("dwg");
        _ = services.AddKeyedSingleton<IXrefDumper, DstXrefDumper>("dst");
        // Only one unkeyed IXrefDumper is registered here; adding another would make plain
        // resolution return the last one added.
        _ = services.AddSingleton<IXrefDumper, XrefDumper>();
        // AddLogging and AddOptions skip what is already registered, so calling this after the
        // host set them up keeps the host's setup.
        _ = services.AddLogging();
        _ = services.AddSingleton<System.IO.Abstractions.IFileSystem,
              System.IO.Abstractions.FileSystem>();
        // Only registers the options; nothing binds them here, so both properties stay at their
        // defaults (null path, false) until the caller configures them.
        _ = services.AddOptions<XrefDumperOptions>();
        return services;
    }
}

/// <summary>
/// Options for configuring the Xref Dumper. All options have default values to enable
/// general usage. However, users of this library will potentially want to set options like
/// <see cref="XrefDumperOptions.XrefDumperPath"/> and <see
/// cref="XrefDumperOptions.ExtractInventorDrawings"/> to their specific needs.
/// </summary>
public class XrefDumperOptions
{
    /// <summary>
    /// Setting to explicitly specify the xrefdumper.exe path.
    /// </summary>
    public string? XrefDumperPath { get; set; }
    /// <summary>
    /// Setting to specify whether to extract Inventor drawings.
    /// </summary>
    public bool ExtractInventorDrawings { get; set; }
}
