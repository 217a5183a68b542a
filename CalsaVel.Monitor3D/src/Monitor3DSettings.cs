/*
 * Typed settings for the 3D monitor output, stored in the RaldaVo Settings base under string keys.
 * The constructor registers every key with its default, and each property reads or writes the same
 * key, so a new setting needs a matching Init call, property, Clone line and property-page entry.
 * The defaults are ScaleToFit on, host GL sharing on, the other switches off, LatencyBias 0 and an
 * empty DisplayID.
 */
using System;

namespace CalsaVel.Monitor3D
{
	public class Monitor3DSettings : RaldaVo.Settings
	{
		/// <summary>
		/// Passed unchanged with every Init, Get and Set call, so each key is registered and looked
		/// up under the same flags value.
		/// </summary>
		private UInt32 flags = 1;

		public Monitor3DSettings()
			: base()
		{
			InitString("DisplayID", flags, String.Empty);
			InitBool("ScaleToFit", flags, true);
			InitBool("EnableDeinterlace", flags, false);
			InitBool("AdjustLevels", flags, false);
			InitBool("EnableVSync", flags, false);
			InitBool("EnableHostGLSharing", flags, true);
			InitUInt32("LatencyBias", flags, 0);
		}

		public string DisplayID
		{
			get { return GetString("DisplayID", flags); }
			set { SetString("DisplayID", flags, value); }
		}

		public bool ScaleToFit
		{
			get { return GetBool("ScaleToFit", flags); }
			set { SetBool("ScaleToFit", flags, value); }
		}

		public bool EnableDeinterlace
		{
			get { return GetBool("EnableDeinterlace", flags); }
			set { SetBool("EnableDeinterlace", flags, value); }
		}

		public bool AdjustLevels
		{
			get { return GetBool("AdjustLevels", flags); }
			set { SetBool("AdjustLevels", flags, value); }
		}

        public bool EnableVSync
        {
            get { return GetBool("EnableVSync", flags); }
            set { SetBool("EnableVSync", flags, value); }
        }

        public bool EnableHostGLSharing
        {
            get { return GetBool("EnableHostGLSharing", flags); }
            set { SetBool("EnableHostGLSharing", flags, value); }
        }

        public UInt32 LatencyBias
        {
            get { return GetUInt32("LatencyBias", flags); }
            set { SetUInt32("LatencyBias", flags, value); }
        }

        /// <summary>
        /// Builds a new instance, whose constructor has already registered the defaults, and then
        /// copies all seven values across one by one. A property left out here would silently fall
        /// back to its default in the copy.
        /// </summary>
        public Monitor3DSettings Clone()
		{
			Monitor3DSettings result = new Monitor3DSettings();
			result.DisplayID = DisplayID;
			result.ScaleToFit = ScaleToFit;
			result.EnableDeinterlace = EnableDeinterlace;
			result.AdjustLevels = AdjustLevels;
            result.EnableVSync = EnableVSync;
            result.EnableHostGLSharing = EnableHostGLSharing;
            result.LatencyBias = LatencyBias;

			return result;
		}
	}
}
