using System.Collections;

namespace CalsaVel.Vegas.MobileSync
{
    /// <summary>
    /// Registers the two mobile sync commands with the host.
    /// </summary>
    public class MobileSyncModule : ICustomCommandModule
    {
        protected Vegas vegas;

        public void InitializeModule(Vegas vegas)
        {
            this.vegas = vegas;
        }

        public ICollection GetCustomCommands()
        {
            return new CustomCommand[] {
                new SyncToMobile(vegas),
                new ManageMobileSyncClips(vegas)
            };
        }
    }
}
