namespace CalsaVel.Vegas.PublishOFA
{
    //
    // Identifies a sharing community; the value is handed to the host's upload service as a uint
    //
    public enum CommunityID
    {
        YouTube = 0,
        Vimeo = 1,
    }
}
