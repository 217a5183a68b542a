using System;

namespace MuxBase
{
    /// <summary>
    /// BlurayFileSystem Parameter
    /// 
    /// m2tsSrcName 
    /// 
    /// typeBD25 BD25 create
    /// typeBD50 BD50 create
    /// typeBDMV BDMV disGeneration
    /// typeOther disGeneration 
    /// 
    /// fsXmlPath Configuration file path
    /// exec_alloc  file_write true/file;test_alloc false
    /// 
    /// FS_DBParam 
    ///  
    ///  
    /// </summary>
    public class FSParameter
    {
        /// <summary>
        /// Per-clip data of the kind MuxParam builds.
        /// </summary>
        public DbInformation_SeenFromClip[] clip;
        public MuxDriveType Type;
        public string FsXmlPath;
        /// <summary>
        /// True writes the files; false only runs a test allocation.
        /// </summary>
        public bool Execute_Allocate;
        public FS_DBParam DBParam;

    }
}
