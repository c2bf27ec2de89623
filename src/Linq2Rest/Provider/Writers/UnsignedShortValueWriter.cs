/*
 * Writes ushort values through the shared integer writer, adding nothing of its own.
 */
namespace Linq2Rest.Provider.Writers
{
    internal class UnsignedShortValueWriter : IntegerValueWriter<ushort>
    {
    }
}
