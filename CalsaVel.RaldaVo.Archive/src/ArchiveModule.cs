/*
 * Adds the archive commands to the host. The host calls InitializeModule with its Vegas object
 * first. GetCustomCommands then registers a "vegas" archive type and returns two ArchiveCommand
 * entries that share that object.
 */
using System.Collections;

using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.Archive {
    public class ArchiveModule : ICustomCommandModule {

        protected Vegas.Vegas m_Vegas = null;

        ICollection ICustomCommandModule.GetCustomCommands() {
            // The type is registered before the commands are built, so the second command finds
            // this same instance in the registry.
            ArchiveTypeRegistry.Instance["vegas"] = new VegasArchiveType(m_Vegas);
            return new CustomCommand[] {
                new ArchiveCommand(m_Vegas, "Archive", null),
                new ArchiveCommand(m_Vegas, "Sony Vegas Pro Export", ArchiveTypeRegistry.Instance["vegas"]), 
            };
        }  // ICustomCommandModule.GetCustomCommands() 

        void ICustomCommandModule.InitializeModule(Vegas.Vegas vegas) {
            m_Vegas = vegas; 
        }  //  ICustomCommandModule.InitializeModule() 
    }  // ArchiveModule 
}  //  namespace 
