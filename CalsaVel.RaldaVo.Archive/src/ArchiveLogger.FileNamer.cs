namespace CalsaVel.RaldaVo.Archive
{
		    #region IFileNamer

    /// <summary>
    /// A name generator used to avoid filename
    /// naming conflicts in the destination archive.
    /// </summary>
    public interface IFileNamer
    {
        /// <summary>
        /// The index lets a caller ask for another name from the same base name and extension when
        /// an earlier one clashes.
        /// </summary>
        string MakeName(string outDir, string baseName, int index, string ext);
        bool CheckName(string srcPath, string destPath);
    }
    /// <summary>
    /// Method that might require file path lookup.
    /// </summary>
    /// <param name="path">A path string.</param>
    /// <returns><see langword="true" /> if the path refer to an existing file.</returns>
    public delegate bool FileExists(string path);
    #endregion
}
