using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belrinor.Hub.Sdk.Model
{
    /// <summary>
    /// A folder of the local catalogue. A top folder (no parent) has the full root path as its name;
    /// IsImported marks folders that were imported from disk.
    /// </summary>
    public class MxAssetFolder
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        public string NameAlias { get; set; }

        public int? ParentFolderId { get; set; }

        public bool IsImported { get; set; }
    }
}
