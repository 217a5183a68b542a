/*
 * Describes a collection set with join entries to its collections and to other sets; the child and
 * parent lists hold the same join type, so the list alone marks the link's side.
 */
using Belrinor.Hub.Sdk.SdkInterface;
using System;
using System.Collections.Generic;

namespace Belrinor.Hub.Sdk.Model
{
    public class DbCollectionSet
    {
        public int Id { get; set; }
        public string Name { get; set; }
        
        public DateTime CreatedDatetimeUTC { get; set; }

        public DateTime LastChangeDatetimeUTC { get; set; }

        public List<JoinCollectionAndCollectionSet> Collections { get; set; }
        public List<JoinCollectionSetAndCollectionSet> ChildCollectionSets { get; set; }
        public List<JoinCollectionSetAndCollectionSet> ParentCollectionSets { get; set; }
    }
}
