using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using Belrinor.Hub.Sdk.SdkInterface;

namespace Belrinor.Hub.Sdk.Model
{
    /// <summary>
    /// A file of the local catalogue: its name inside an asset folder, with its collections,
    /// keywords, metadata and the hub items it is linked to (per user).
    /// </summary>
    public class MxLocalFileInfo
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Required]
        public string FileName { get; set; }

        public int? ParentFolderId { get; set; }

        internal List<JoinLocalFileInfoAndCollection> Collections { get; set; } = new List<JoinLocalFileInfoAndCollection>();
        public List<JoinKeywordAndLocalFileInfo> Keywords { get; set; } = new List<JoinKeywordAndLocalFileInfo>();
        public List<JoinHubFileInfo> HubIds { get; set; } = new List<JoinHubFileInfo>();
        public List<LocalFileInfoMetaData> Metadata { get; set; } = new List<LocalFileInfoMetaData>();

        /// <summary>
        /// The hub links of this file that belong to the given user; none without a user.
        /// </summary>
        public List<JoinHubFileInfo> GetHubIds(MxHubUser user)
        {
            return HubIds.Where(h => user != null && h.UserId == user.Id).ToList();
        }

        /// <summary>
        /// Full path: the names of the parent folders (the top one holds the root path) and the file name.
        /// </summary>
        internal string GetFilePath(MxAssetLocalDBContext db)
        {
            var path = FileName;
            var folderId = ParentFolderId;
            while (folderId != null)
            {
                var folder = db.AssetFolders.Find(folderId.Value);
                path = Path.Combine(folder.NameAlias, path);
                folderId = folder.ParentFolderId;
            }
            return path;
        }
    }
}
