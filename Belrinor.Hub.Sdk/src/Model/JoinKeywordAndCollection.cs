/*
 * Links one keyword to one asset collection, keeping each side both as a nullable id and as a
 * navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Belrinor.Hub.Sdk.SdkInterface;

namespace Belrinor.Hub.Sdk.Model
{
    public class JoinKeywordAndCollection
    {
        public int? KeywordId { get; set; }
        public virtual MxKeyword Keyword { get; set; }

        public int? CollectionId { get; set; }
        public virtual MxAssetCollection Collection { get; set; }
    }
}
