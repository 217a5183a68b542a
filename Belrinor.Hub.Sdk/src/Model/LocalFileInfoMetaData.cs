/*
 * A required key–value pair tied to one local file record. Its database-generated Id and its
 * owning record are left out of JSON, so serialized output carries only Key and Value.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Model
{
    public class LocalFileInfoMetaData
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonIgnore]
        public int Id { get; set; }

        [Required]
        [JsonIgnore]
        public virtual MxLocalFileInfo localFileInfo { get; set; }

        [Required]
        public string Key { get; set; }

        [Required]
        public string Value { get; set; }
    }
}
