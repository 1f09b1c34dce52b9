// Lists a drawing's or sheet set's references: dotnet run --project example -- TOOL FILE [--inventor]
using AutoCAD.XrefDumper;

using Microsoft.Extensions.DependencyInjection;

var dumper = new ServiceCollection().AddXrefDumper()
    .Configure<XrefDumperOptions>(options =>
    {
        options.XrefDumperPath = args[0];
        options.ExtractInventorDrawings = args.Contains("--inventor");
    })
    .BuildServiceProvider().GetRequiredService<IXrefDumper>();
try
{
    await foreach (var xref in dumper.GetXrefsAsync(args[1], CancellationToken.None))
    {
        Console.WriteLine(xref);
    }
}
catch (Exception ex)
{
    Console.Error.WriteLine(ex.Message);
    return 1;
}
return 0;
