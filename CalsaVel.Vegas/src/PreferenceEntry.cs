namespace CalsaVel.Vegas
{
	/// <summary>
	/// A single preference with its key, display name, current and default value.
	/// </summary>
	public class PreferenceEntry
	{
		/// <summary>
		/// Key of the preference
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Display name of the preference
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Current value of the preference
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Default value of the preference
		/// </summary>
		public string Default { get; set; }

		/// <summary>
		/// True if the preference is internal
		/// </summary>
		public bool IsInternal { get; set; }

		/// <summary>
		/// Get/Set whether the preference is visible
		/// </summary>
		public bool Visible
		{
			get
			{
				return m_visible;
			}
			set
			{
				m_visible = value;
			}
		}

		/// <summary>
		/// Entries are visible unless a caller hides them; the constructor leaves this at true.
		/// </summary>
		private bool m_visible = true;

		/// <summary>
		/// Value and dflt are kept as plain strings with no parsing or check that they agree.
		/// </summary>
		public PreferenceEntry(string key, string name, string value, string dflt, bool isInternal)
		{
			Key = key;
			Name = name;
			Value = value;
			Default = dflt;
			IsInternal = isInternal;
		}
	}
}
