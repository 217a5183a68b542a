/*
 * Builds a title and body pair for one link entry from the keys
 * WelcomeDialog.GettingStartedPage.<id>.Title and .Body, where id defaults to the name of the
 * member that creates it.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.Localization
{
    public class WebLink
    {
        public WebLink([CallerMemberName]string id = "")
        {
            Title = Localize(id, "Title");
            Body = Localize(id, "Body");
        }

        static private string Localize(string id, string name)
        {
            return Vegas.LRZ("WelcomeDialog.GettingStartedPage." + id + "." + name);
        }

        public string Title { get; set; }
        public string Body { get; set; }
    }
}
