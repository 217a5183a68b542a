/*
 * Empty common type for StreamEntry.select_entry, which writers cast per entry type.
 */
namespace DBComp.dBparse
{
    class SelectEntry
    {
    }
}
