/*
 * Bundles the host wrapper with the dialog settings and favorites, so the model and the views
 * share one object; a missing settings or favorites argument is replaced by a new default
 * instance.
 */
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager
{
    public class PluginManagerConfig
    {
        public PluginManagerConfig(IVegas vegas, DialogSettings dialogSettings = null, Favorites favorites = null)
        {
            Vegas = vegas;
            DialogSettings = dialogSettings ?? new DialogSettings();
            Favorites = favorites ?? new Favorites();
        }

        public IVegas Vegas { get; }

        public DialogSettings DialogSettings { get; }

        public Favorites Favorites { get; }
    }
}
