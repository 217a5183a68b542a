/*
 * Wraps CalsaVel.Vegas.XmlSettings for a given settings file, passing every call straight through;
 * the full name is needed because this class has the same simple name.
 */
namespace CalsaVel.Vegas.MediaProperties
{
    class XmlSettings
    {
        CalsaVel.Vegas.XmlSettings _settings = new CalsaVel.Vegas.XmlSettings();

        #region Constructors
        public XmlSettings(string settingsFile)
        {
            _settings.SettingsFile = settingsFile;
        }
        #endregion
        #region Methods

        public void Load()
        {
            _settings.Load();
        }

        public void Save()
        {
            _settings.Save();
        }

        public bool Get(XmlSetting setting)
        {
            return _settings.GetSetting(setting);
        }

        public void Set(XmlSetting setting)
        {
            _settings.SetSetting(setting);
        }
        #endregion
    }
}
