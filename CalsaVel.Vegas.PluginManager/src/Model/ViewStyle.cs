/*
 * Display modes for plugin lists; List is 0, Thumbnails 1.
 */
using CalsaVel.Vegas.PluginManager.Details;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public enum ViewStyle : int
    {
        List = 0,
        Thumbnails
    }
}
