/*
 * Describes a collection by id, name and created and last-changed timestamps, with three lists of
 * join entries that link it to content, collection sets and keywords.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Belrinor.Hub.Sdk.SdkInterface;
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Model
{
    public class DbCollection
    {
        public int Id { get; set; }
        public string Name { get; set; }
        
        /// <summary>
        /// The owner is left out of Newtonsoft JSON output.
        /// </summary>
        [JsonIgnore]
        public MxHubUser Owner { get; set; }
        
        public DateTime CreatedDatetimeUTC { get; set; }

        public DateTime LastChangeDatetimeUTC { get; set; }

        public List<JoinContentAndCollection> Content { get; set; }
        public List<JoinCollectionAndCollectionSet> CollectionSets { get; set; }
        public List<JoinKeywordAndCollection> Keywords { get; set; }
    }
}
