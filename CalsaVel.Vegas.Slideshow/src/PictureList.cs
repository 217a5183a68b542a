/*
 * Keeps an ordered, changeable collection of Picture objects for a slideshow, which callers fill
 * from file paths, reorder and release. Every operation works on one private List<Picture>.
 * Sorting reorders that list in place, while shuffling replaces it with a new one. The two MoveTo
 * overloads move pictures either by chains of swaps or by rebuilding a slice. RemoveAt and Dispose
 * dispose pictures, but Remove by reference does not.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace CalsaVel.Vegas.Slideshow
{
    class PictureList : IEnumerable<Picture>, IEnumerable
    {
        /// <summary>
        /// RandomizePictures replaces this reference, so an enumerator taken before a shuffle keeps
        /// walking the old order.
        /// </summary>
        private List<Picture> _list;
        /// <summary>
        /// Set only by the SortBy setter; Insert, MoveTo and the indexer leave it as it was.
        /// </summary>
        private SortOrder sortBy;

        public PictureList()
        {
            _list = new List<Picture>();
        }

        public PictureList(IEnumerable<Picture> pictures)
        {
            // The pictures are copied into a new list, so later changes to the source sequence do
            // not reach this one.
            _list = new List<Picture>(pictures);
        }

        public int IndexOf(Picture p)
        {
            return _list.IndexOf(p);
        }

        public Picture this[int i]
        {
            get { return _list[i]; }
            set { _list[i] = value; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Adds a Picture for each path whose extension is an accepted image format, in the order
        /// of paths, as a run starting at index; paths without a dot are skipped. Returns only the
        /// pictures added. index must lie in 0..Count, or List.Insert throws at the first accepted
        /// path.
        /// </summary>
        public IList<Picture> Insert(int index, ICollection<string> paths)
        {
            IList<Picture> ret = new List<Picture>();

            Picture p;
            int position = index;
            foreach (string path in paths)
            {
                int dot = path.LastIndexOf('.');
                if (dot < 0)
                    continue;
                // For example, "C:\img\Beach.JPG" gives "*.jpg", the wildcard form checked against
                // SlideshowConstants.ImageFormats.
                string extension = "*" + path.Substring(dot).ToLower();
                if (SlideshowConstants.ImageFormats.Contains(extension))
                {
                    p = new Picture(path);
                    _list.Insert(position, p);
                    // Advancing the position places each accepted picture after the one before it
                    // instead of in front of it.
                    position++;
                    ret.Add(p);
                }
            }
            return ret;
        }

        /// <summary>
        /// Unlike RemoveAt, this does not dispose the picture.
        /// </summary>
        public bool Remove(Picture picture)
        {
            return _list.Remove(picture);
        }

        public void RemoveAt(int index)
        {
            _list[index].Dispose();
            _list.RemoveAt(index);
        }

        private Alpha alphabetical = new Alpha();

        /// <summary>
        /// Draws each original index once, without replacement, from a shrinking pool, so every
        /// picture appears exactly once in the new list. The loop runs once per picture.
        /// </summary>
        private void RandomizePictures()
        {
            Random random = new Random();
            List<Picture> newPictures = new List<Picture>();

            List<int> indices = new List<int>(_list.Count);
            for (int i = 0; i < _list.Count; i++)
                indices.Add(i);


            int index;
            foreach (Picture p in _list)
            {
                index = random.Next(indices.Count);
                int val = indices[index];
                indices.RemoveAt(index);
                newPictures.Add(_list[val]);
            }
            
            _list = newPictures;
        }


        public SortOrder SortBy
        {
            get
            {
                return sortBy;
            }
            set
            {
                // The four fixed orders sort the list and are recorded. Unknown is only recorded.
                // Random shuffles the list and then records Unknown. Any other value changes
                // neither the list nor sortBy.
                switch (value)
                {
                    case SortOrder.Alphabetical:
                    case SortOrder.ReverseAlphabetical:
                    case SortOrder.Chronological:
                    case SortOrder.ReverseChronological:
                        // List.Sort is not stable, so pictures that compare equal may swap places.
                        _list.Sort(GetComparer(value));
                        sortBy = value;
                        break;
                    case SortOrder.Unknown:
                        sortBy = value;
                        break;
                    case SortOrder.Random:
                        RandomizePictures();
                        sortBy = SortOrder.Unknown;
                        break;
                }

            }
        }

        /// <summary>
        /// SortBy calls this only with the four orders it sorts by, so the throwing branches are
        /// not reached from there.
        /// </summary>
        private Comparer<Picture> GetComparer(SortOrder sortBy)
        {
            switch (sortBy)
            {
                case SortOrder.Alphabetical:
                    return new Alpha();

                case SortOrder.ReverseAlphabetical:
                    return new ReverseAlpha();

                case SortOrder.Chronological:
                    return new Chronological();

                case SortOrder.ReverseChronological:
                    return new ReverseChronological();

                case SortOrder.Unknown:
                    throw new Exception("Unknown is an unsupported sort type");

                default:
                    throw new Exception("Unexpected SortOrder value");
            }
        }

        /// <summary>
        /// Moves one picture by a chain of adjacent swaps, so the pictures in between shift one
        /// place toward source. For example, [A,B,C,D] with source 1 and destination 3 swaps (1,2)
        /// and then (2,3), giving [A,C,D,B].
        /// </summary>
        public void MoveTo(int source, int destination)
        {
            if (source < 0 || _list.Count <= source ||
                destination < 0 || _list.Count <= destination)
            {
                throw new IndexOutOfRangeException(String.Format("MoveTo: source<{0}> or destination<{1}> was out of range",source,destination));
            }

            if (source == destination)
                return;

            if (source < destination)
            {
                //move everything between up by 1
                for (int i = source; i < destination; i++)
                {
                    swap(i, i + 1);
                }
            }
            else
            {
                //move everything between down by 1
                for (int i = source; i > destination; i--)
                {
                    swap(i, i - 1);
                }
            }
        }
       
        /******
         * MoveTo: moves all indexes parameter to the specified destination
         * ******/
        internal int MoveTo(List<int> indexesToMove, int destination)
        {
            // indexesToMove must be non-empty and ascending, because its first and last entries
            // bound the span and GetNonSelectedInRange walks it in order. For example,
            // [A,B,C,D,E,F] with {1,2} moved to 4 gives after={3} and before={}. The slice D,B,C
            // is then written from 1, giving [A,D,B,C,E,F] and a return of 2.
            List<int> indexesAfterSelected = GetNonSelectedInRange(indexesToMove, indexesToMove[0], destination);
            // For a backward move, such as {3,4} to 1, the first list is empty and this one is
            // {1,2}. The result is [A,D,E,B,C,F] and a return of 1.
            List<int> indexesBeforeSelected = GetNonSelectedInRange(indexesToMove, destination, indexesToMove[indexesToMove.Count - 1]);

            //create a temporary list with all items in the given specification
            List<Picture> list = new List<Picture>(Math.Max(destination, indexesToMove[indexesToMove.Count - 1])
                - Math.Min(destination, indexesToMove[0]) + 1);

            List<int> order = new List<int>(Math.Max(destination, indexesToMove[indexesToMove.Count - 1])
                - Math.Min(destination, indexesToMove[0]) + 1);

            //set up the new ordering of the list copy
            //...items after the selected items
            for (int i=0; i<indexesAfterSelected.Count; i++)
            {
                list.Add(_list[indexesAfterSelected[i]]);
                order.Add(indexesAfterSelected[i]);
            }

            //...selected items
            for (int i=0; i<indexesToMove.Count; i++)
            {
                list.Add(_list[indexesToMove[i]]);
                order.Add(indexesToMove[i]);
            }

            //...item before the selected items
            for (int i=0; i<indexesBeforeSelected.Count; i++)
            {
                list.Add(_list[indexesBeforeSelected[i]]);
                order.Add(indexesBeforeSelected[i]);
            }

            //set the _list values according to the new list ordering
            //the list should be in the same order from the specified range
            int startIndex = Math.Min(destination, indexesToMove[0]);
            // Only positions startIndex to startIndex+list.Count-1 are overwritten; the rest of
            // the list is untouched.
            for (int i=0; i<list.Count; i++)
            {
                _list[startIndex] = list[i];
                startIndex++;
            }

            // This is the new index of the first moved picture: the span start plus the unselected
            // pictures placed ahead of the block.
            return Math.Min(destination, indexesToMove[0]) + indexesAfterSelected.Count;

        }


        //returns non selected items between the given range in ascending order
        private List<int> GetNonSelectedInRange(List<int> selected, int start, int end)
        {
            // Walks i over [start, end) while pos marks the first selected entry not yet passed,
            // so the selected list is scanned once in total. The result is empty when start >=
            // end. For example, selected {1,3} over [1,5) skips 1, adds 2, skips 3 and adds 4,
            // giving {2,4}.
            List<int> items = new List<int>();

            int pos = 0;
            for (int i = start; i < end; i++)
            {
                if (pos >= selected.Count)
                {
                    //if we are out of selected values, just add it to the list
                    items.Add(i);
                }
                else
                {
                    for (int j = pos; j < selected.Count; j++)
                    {
                        if (selected[j] == i)
                        {
                            //if this value is also in the selected list
                            pos = j + 1;
                            break;
                        }
                        else if (selected[j] > i)
                        {
                            //if we are past this value in the selected list, it must not belong
                            items.Add(i);
                            break;
                        }
                        else
                        {
                            //otherwise it must separate the two sets
                            pos = j + 1;
                        }
                    }
                }
            }

            return items;
        }


        private void swap(int p1, int p2)
        {
            Picture p = _list[p1];
            _list[p1] = _list[p2];
            _list[p2] = p;
        }

        #region IEnumerable Members

        /// <summary>
        /// Both enumerators come from the backing list, so changing the list while enumerating it
        /// throws.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion



        #region IEnumerable<Picture> Members

        IEnumerator<Picture> IEnumerable<Picture>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// The disposed pictures stay in the list afterwards.
        /// </summary>
        internal void Dispose()
        {
            foreach (Picture pic in _list)
                pic.Dispose();
        }
    }
}
