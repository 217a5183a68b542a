using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using CalsaVel.Vegas;




namespace CalsaVel.Vegas.PublishOFA
{
    //
    // Module provides access to commands for sending open format work to community sharing sites
    //
    public class PublishOFAModule : ICustomCommandModule {

 
        //
        // Sharing communities
        // When adding a new community you must update this list
        //
        private Dictionary<CommunityID, CommunityInfo> m_communityDict = new Dictionary<CommunityID, CommunityInfo> {
            { CommunityID.YouTube, new CommunityInfo( CommunityID.YouTube, "PublishToYouTube", "YouTube", "http://www.youtube.com", "https://www.youtube.com/t/terms?gl=US&hl=en&locale=US_en&persist_locale=1")},
            { CommunityID.Vimeo, new CommunityInfo( CommunityID.Vimeo, "PublishToVimeo", "Vimeo", "http://www.vimeo.com", "http://www.vimeo.com/terms")}
        };

        // 
        // Vegas application interface
        //
        protected Vegas m_Vegas;

        //
        // Add commands for supported sharing communities
        //
        ICollection ICustomCommandModule.GetCustomCommands() {
            // Each lookup throws KeyNotFoundException if its ID is missing from m_communityDict. A
            // new community needs both a dictionary entry and a line here.
            return new CustomCommand[] {
                new PublishToCommunity( m_Vegas, m_communityDict[CommunityID.YouTube]),
                new PublishToCommunity( m_Vegas, m_communityDict[CommunityID.Vimeo])
            };
        }

        //
        // Keep the Vegas object for later use
        //
        void ICustomCommandModule.InitializeModule(Vegas vegas) {
	        // Commands from GetCustomCommands take m_Vegas as it is then, so a call made before
	        // this point passes null.
	        m_Vegas = vegas;
        }

        //
        // Load a localized string resource from the module's string resources
        //
        public static String LRZ(String rezID)
        {
            // Adds the "PublishOFA." prefix, so "IDS_DISPLAY_NAME" is looked up as
            // "PublishOFA.IDS_DISPLAY_NAME". Callers pass the key without the prefix.
            return Vegas.LRZ(String.Format("PublishOFA.{0}", rezID));
        }
    } // class

}
