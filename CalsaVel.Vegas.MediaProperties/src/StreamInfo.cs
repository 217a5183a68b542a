/*
 * Describes one page's source: file, title and stream index, plus links for grouping. A summary
 * page's instance carries ChildTabs, and each child's ParentTab points back to that page.
 */
using System.Collections.Generic;

namespace CalsaVel.Vegas.MediaProperties
{
    public class StreamInfo
    {
        public string FileName
        {
            get;
            set;
        }

        public string MediaTitle
        {
            get;
            set;
        }

        public uint RawIndex
        {
            get;
            set;
        }

        public List<IStreamInfo> ChildTabs
        {
            get;
            set;
        }

        public IStreamInfo ParentTab
        {
            get;
            set;
        }
    }
}
