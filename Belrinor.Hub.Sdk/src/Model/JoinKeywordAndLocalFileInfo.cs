/*
 * Links one keyword to one local file record by nullable ids and navigation properties; the
 * file-side navigation is internal, so only this assembly can reach it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Belrinor.Hub.Sdk.SdkInterface;

namespace Belrinor.Hub.Sdk.Model
{
    public class JoinKeywordAndLocalFileInfo
    {
        public int? KeywordId { get; set; }
        public virtual MxKeyword Keyword { get; set; }

        public int? LocalFileInfoId { get; set; }
        internal virtual MxLocalFileInfo LocalFileInfo { get; set; }
    }
}
