/*
 * One key–value string pair of a hub file's metadata.
 */
namespace Belrinor.Hub.Sdk.Model
{
    public class HubContentMetaData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
