/*
 * Entity of a local collection set. Its join lists link it to member collections and to parent and
 * child sets, which MxAssetManager queries to list the top-level sets (no parents) or the children
 * of a set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Belrinor.Hub.Sdk.Model;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    /// <summary>
    /// A local set of collections; sets nest through parent and child links.
    /// </summary>
    public class MxAssetCollectionSet
    {
        /// <summary>
        /// The UTC creation time is set when the object is made in code.
        /// </summary>
        public MxAssetCollectionSet()
        {
            CreationDate = DateTime.UtcNow;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime CreationDate { get; set; }

        public List<JoinCollectionAndCollectionSet> Collections { get; set; } = new List<JoinCollectionAndCollectionSet>();
        public List<JoinCollectionSetAndCollectionSet> ChildCollectionSets { get; set; } = new List<JoinCollectionSetAndCollectionSet>();
        public List<JoinCollectionSetAndCollectionSet> ParentCollectionSets { get; set; } = new List<JoinCollectionSetAndCollectionSet>();

        public void RenameTo(string name)
        {
            Name = name;
            // Id 0 means the set was never stored, so only the name in memory changes. A stored
            // set is saved through the shared catalogue context.
            if (Id != 0)
                ProductionDBContextSingleton.Instance.SaveChangesOrRollbackOnError();
        }
    }
}
