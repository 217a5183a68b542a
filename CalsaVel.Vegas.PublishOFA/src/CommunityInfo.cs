using System;

//
// Represents a sharing community
//
namespace CalsaVel.Vegas.PublishOFA
{
    /// <summary>
    /// Pairs a community ID with its publish command and addresses. Every property has a public
    /// setter, so values built by the constructor can be replaced afterwards.
    /// </summary>
    public class CommunityInfo
    {
        //
        // Identifer for this community
        //
        public CommunityID ID { get; set; }
        //
        // Command that publishes to this community
        //
        public String ScriptCommand { get; set; }
        //
        // Description for community
        //
        public String Name { get; set; }
        public override String ToString()
        {
            // The list shows this text, so a null Name gives an empty entry.
            return Name;
        }
        //
        // URL for the community's home page
        //
        public String HomePageURL { get; set; }
        //
        // URL for the community's terms-of-service
        //
        public String TermsURL { get; set; }

        //
        // Constructor
        //
        public CommunityInfo(CommunityID id, String scriptCommand, String name, String homePageURL, String termsURL)
        {
            ID = id;
            ScriptCommand = scriptCommand;
            Name = name;
            HomePageURL = homePageURL;
            TermsURL = termsURL;
        }

        //
        // Returns true if community is YouTube
        //
        public bool IsYouTube
        {
            get
            {
                // Compares only the ID, so changing Name or ScriptCommand leaves this result
                // unchanged.
                return (ID == CommunityID.YouTube);
            }
        }

        //
        // Returns true if community is Vimeo
        //
        public bool IsVimeo
        {
            get
            {
                return (ID == CommunityID.Vimeo);
            }
        }

    }
}
