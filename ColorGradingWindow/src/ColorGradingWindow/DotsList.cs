/*
 * Exposes one static, process-wide list of Dot objects that every instance shares.
 */
using System.Collections.Generic;

namespace ColorGradingWindow
{
    public class DotsList
    {
        public DotsList()
        {


        }

        public static List<Dot> Items = new List<Dot>();

    }
}
