/*
 * Connects Persistence to a settings XML file in the host's local application data folder. The
 * reset-preferences flag is read once at construction; when set, Load leaves Settings untouched,
 * so the next Save writes the current values over the file.
 */
using System;
using System.IO;

namespace CalsaVel.Vegas.MediaProperties
{
    public class PersistenceLoadSave
    {
        public PersistenceLoadSave(Vegas vegas)
        {
            String userFolder = vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData);
            _settingsPath = Path.Combine(userFolder, "MediaProperties.settings");
            _resetPrefs = vegas.IsResetPrefs;
        }

        public void Load()
        {
            if (!_resetPrefs)
            {
                XmlSerializer<MediaPropertiesSettings>.Load(_settingsPath, data => Persistence.Settings = data);
            }
        }

        public void Save()
        {
            XmlSerializer<MediaPropertiesSettings>.Save(_settingsPath, Persistence.Settings);
        }

        private string _settingsPath;
        private bool _resetPrefs;
    }
}
