namespace MuxBase
{
    /// <summary>
    /// FS_DBParam
    /// 
    /// 
    /// </summary>
    public class FS_DBParam
    {

        /// <summary>
        /// index.bdmv
        /// </summary>
        public string IndexTableFile;

        /// <summary>
        /// movie.bdmv
        /// </summary>
        public string MovieObjectFile;

        /// <summary>
        /// include PlayList File devided by playlist id
        /// </summary>
        public string MoviePlayListFile;

        /// <summary>
        /// include Cllip Desriptor File devided by playlist id 
        /// </summary>
        public string CLIPDescriptorFile;


        /// <summary>
        /// DB output directory
        /// </summary>
        public string DB_output_dir;

        /// <summary>
        /// Playlist data of the same MPLSInfo type that MuxParam.Make_MuxParam turns into per-clip
        /// data.
        /// </summary>
        public MPLSInfo[] mpls;

    }





}
