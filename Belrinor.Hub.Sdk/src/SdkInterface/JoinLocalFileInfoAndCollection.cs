/*
 * Entity row joining one local file to one asset collection by id and navigation pairs, adding a
 * per-link name alias and clip start and end values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    class JoinLocalFileInfoAndCollection
    {
        /// <summary>
        /// The database assigns Id on insert, so new rows leave it at zero.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; internal set; }

        public int CollectionId { get; set; }

        public virtual MxAssetCollection Collection { get; set; }

        public int LocalFileInfoId { get; set; }

        public virtual Belrinor.Hub.Sdk.Model.MxLocalFileInfo LocalFileInfo { get; set; }

        public string NameAlias { get; set; }

        public double ClipStart { get; set; }

        public double ClipEnd { get; set; }
    }
}
