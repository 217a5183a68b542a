namespace Belrinor.Hub.Sdk.Common.Model
{
    /// <summary>
    /// Storage category of a hub quota.
    /// </summary>
    public enum CategoryType
    {
    }
}
