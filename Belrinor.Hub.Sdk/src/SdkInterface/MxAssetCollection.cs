using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Belrinor.Hub.Sdk.Model;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    /// <summary>
    /// A collection of assets: a local one (stored, Id set) or one of the user's hub collections.
    /// </summary>
    public class MxAssetCollection
    {
        public MxAssetCollection()
        {
            CreationDate = DateTime.UtcNow;
        }

        internal MxAssetCollection(DbCollection collection)
        {
            Name = collection.Name;
            CreationDate = collection.CreatedDatetimeUTC;
            HubCollection = collection;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime CreationDate { get; set; }

        internal List<JoinLocalFileInfoAndCollection> Assets { get; set; } = new List<JoinLocalFileInfoAndCollection>();
        public List<JoinKeywordAndCollection> Keywords { get; set; } = new List<JoinKeywordAndCollection>();
        public List<JoinCollectionAndCollectionSet> CollectionSets { get; set; } = new List<JoinCollectionAndCollectionSet>();

        /// <summary>
        /// The hub collection this one stands for; null for a local collection.
        /// </summary>
        internal DbCollection HubCollection { get; }

        public void RenameTo(string name)
        {
            Name = name;
            if (Id != 0)
                ProductionDBContextSingleton.Instance.SaveChangesOrRollbackOnError();
        }
    }
}
