/*
 * Debug output and assertion hooks whose bodies are all empty, so every call does nothing and
 * evaluates only its arguments.
 */
using System.Windows.Forms;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.Slideshow
{
    class SlideshowDebug
    {
        private const string DEBUG_METHOD_TEXT      = "{0} : {1}";

        internal static void Print(string message)
        { 
        }

        internal static void Print(string methodName, params object[] args)
        {
        }

        internal static void Assert(bool condition, string message)
        {
        }

        internal static void PrintPlugInNode(PlugInNode n)
        {
        }

        internal static void PrintPlugInNode(PlugInNode n, int depth)
        {
        }
    }
}
