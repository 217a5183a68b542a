/*
 * A keyword's id and name, plus a wrapper that pairs a keyword id with the keyword object.
 */
namespace Belrinor.Hub.Sdk.Model
{
    public class HubKeyword
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class HubKeywords
    {
        public int DbKeywordId { get; set; }

        public HubKeyword DbKeyword { get; set; }
    }
}
