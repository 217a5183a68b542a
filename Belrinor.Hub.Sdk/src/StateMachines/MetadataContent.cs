/*
 * Reads a JSON object of string values and, when it has a "creationdate" key, sets CreationDateUtc
 * from that value; otherwise the property keeps DateTime's default.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.StateMachines
{
    /// <summary>
    /// Metadata content
    /// </summary>
    class MetadataContent
    {
        /// <summary>
        /// Creation date in UTC format
        /// </summary>
        public DateTime CreationDateUtc { get; }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="jsonContent"></param>
        public MetadataContent(string jsonContent)
        {
            var metadataContentObjs = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonContent);
            
            if (metadataContentObjs!=null && metadataContentObjs.ContainsKey("creationdate"))
            {
                var creationDate = metadataContentObjs["creationdate"];
                long creationDateMilliseconds = 0;

                // A whole number is taken as milliseconds after the Unix epoch, so 86400000 gives
                // one day after it; any other text goes to Convert.ToDateTime, which throws if it
                // cannot parse it.
                if (long.TryParse(creationDate, out creationDateMilliseconds))
                {
                    CreationDateUtc = new DateTime(1970, 1, 1).AddMilliseconds(creationDateMilliseconds);
                }
                else
                {
                    CreationDateUtc = Convert.ToDateTime(creationDate);
                }
            }
        }
    }
}
