/*
 * Defines a required-name keyword, stamped with its UTC creation time when constructed, and linked
 * to local files and asset collections through join records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Belrinor.Hub.Sdk.SdkInterface;

namespace Belrinor.Hub.Sdk.Model
{
    public class MxKeyword
    {
        public MxKeyword()
        {
            CreationDate = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; internal set; }

        [Required]
        public string Name { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The constructor does not create these lists, so both stay null until they are assigned
        /// or loaded.
        /// </summary>
        public List<JoinKeywordAndLocalFileInfo> LocalFileInfos { get; set; }
        public List<JoinKeywordAndCollection> Collections { get; set; }
    }
}
