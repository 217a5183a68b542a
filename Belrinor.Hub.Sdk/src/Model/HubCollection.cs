/*
 * Refers to a collection by id, with a name alias and clip start and end values.
 */
namespace Belrinor.Hub.Sdk.Model
{
    public class HubCollection
    {
        public int DbCollectionId { get; set; }

        public string NameAlias { get; set; }

        public double ClipStart { get; set; }

        public double ClipEnd { get; set; }
    }
}
