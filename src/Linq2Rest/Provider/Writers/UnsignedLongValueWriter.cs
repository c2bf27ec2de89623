/*
 * Writes ulong values through the shared integer writer, adding nothing of its own.
 */
namespace Linq2Rest.Provider.Writers
{
    internal class UnsignedLongValueWriter : IntegerValueWriter<ulong>
    {
    }
}
