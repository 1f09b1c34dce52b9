/*
 * Names the AcDb library file as a compile-time constant, usable in attribute arguments.
 */
namespace Autodesk.AutoCAD.Internal
{
    internal static class BuildInfo
    {
        public const string DllName_AcDb = "acdb26.dll";
    }
}
