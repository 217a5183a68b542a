namespace CalsaVel.Vegas
{
  /// <summary>
  /// CD properties for a project.
  /// </summary>
  public class AudioCDProperties
  {
    private readonly Project myProject;
    internal AudioCDProperties(Project project)
    {
      // Nothing is cached. Every get and set goes straight to the project's COM object, so reads
      // always reflect the current project.
      myProject = project;
    }

    /// <summary>
    /// UPC (Universal Product Code) of the CD. Usually 13 numeric digits.
    /// </summary>
    public string UPC
    {
      get
      {
        string upc = null;
        myProject.GetCOM().GetAudioCDUPC(out upc);
        return upc;
      }
      set
      {
        myProject.GetCOM().SetAudioCDUPC(value);
      }
    }

    /// <summary>
    /// Index of the first track.
    /// </summary>
    public uint FirstTrack
    {
      get
      {
        uint index = 0;
        myProject.GetCOM().GetAudioCDFirstTrack(out index);
        return index;
      }
      set
      {
        // The value is forwarded unchecked; any range rule is left to the COM side.
        myProject.GetCOM().SetAudioCDFirstTrack(value);
      }
    }
  }
}
