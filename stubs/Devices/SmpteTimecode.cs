// Stand-in for the host's SMPTE timecode objects (ISMPTETimecode / IEditSMPTETimecode and their
// factory): a frame count with a timecode type, drop-frame math for 29.97 drop.
using System;
using CalsaVel.RaldaVo;

namespace Devices
{
	public class SmpteTimecode : ISMPTETimecode, IEditSMPTETimecode
	{
		private SMPTEType myType;
		private long myFrames;

		public SmpteTimecode(SMPTEType type, long frames)
		{
			myType = type;
			myFrames = Math.Max(0, frames);
		}

		/// <summary>Nominal frames per second of the count (30, 25 or 24).</summary>
		public static int Nominal(SMPTEType type)
		{
			switch (type)
			{
				case SMPTEType.SMPTE25: return 25;
				case SMPTEType.SMPTE24:
				case SMPTEType.SMPTEFilm: return 24;
				default: return 30;
			}
		}

		/// <summary>Real frame rate.</summary>
		public static double Rate(SMPTEType type)
		{
			return (type == SMPTEType.SMPTE30Drop || type == SMPTEType.SMPTE30NonDrop) ? 30000.0 / 1001.0 : Nominal(type);
		}

		private bool IsDrop
		{
			get { return myType == SMPTEType.SMPTE30Drop; }
		}

		public static long FramesFromFields(SMPTEType type, int h, int m, int s, int f)
		{
			int fps = Nominal(type);
			long total = ((h * 60L + m) * 60L + s) * fps + f;
			if (type == SMPTEType.SMPTE30Drop)
			{
				long minutes = h * 60L + m;
				total -= 2 * (minutes - minutes / 10);
			}
			return total;
		}

		private void Fields(out int h, out int m, out int s, out int f)
		{
			long frames = myFrames;
			int fps = Nominal(myType);
			if (IsDrop)
			{
				// 17982 frames per ten minutes, 1798 per dropped minute.
				long tens = frames / 17982, rem = frames % 17982;
				frames += 18 * tens + (rem > 1 ? 2 * ((rem - 2) / 1798) : 0);
			}
			f = (int)(frames % fps);
			s = (int)(frames / fps % 60);
			m = (int)(frames / fps / 60 % 60);
			h = (int)(frames / fps / 3600 % 24);
		}

		public static SmpteTimecode Parse(SMPTEType type, string text)
		{
			// Fields count from the right, so "15" is 15 frames and "1:00" one second.
			string[] parts = text.Trim().Split(':', ';', '.');
			if (parts.Length > 4)
				throw new FormatException("Timecode must be [[[hh:]mm:]ss:]ff.");
			int[] f = new int[4];
			for (int i = 0; i < parts.Length; ++i)
				f[4 - parts.Length + i] = int.Parse(parts[i]);
			return new SmpteTimecode(type, FramesFromFields(type, f[0], f[1], f[2], f[3]));
		}

		private static int Bcd(int v) { return ((v / 10) << 4) | (v % 10); }
		private static int FromBcd(uint v, int shift) { return (int)(((v >> (shift + 4)) & 0xF) * 10 + ((v >> shift) & 0xF)); }

		public static long FramesFromBCD(SMPTEType type, uint bcd)
		{
			return FramesFromFields(type, FromBcd(bcd, 24), FromBcd(bcd, 16), FromBcd(bcd, 8), FromBcd(bcd, 0));
		}

		public long FrameCount { get { return myFrames; } }

		public override string ToString()
		{
			int h, m, s, f;
			Fields(out h, out m, out s, out f);
			return String.Format("{0:00}:{1:00}:{2:00}{3}{4:00}", h, m, s, IsDrop ? ";" : ":", f);
		}

		// ISMPTETimecode / IEditSMPTETimecode
		public SMPTEType Type() { return myType; }
		public void SetType(SMPTEType type) { myType = type; }
		public uint ConvertToBCD()
		{
			int h, m, s, f;
			Fields(out h, out m, out s, out f);
			return (uint)((Bcd(h) << 24) | (Bcd(m) << 16) | (Bcd(s) << 8) | Bcd(f));
		}
		/// <summary>Time in 100-ns units.</summary>
		public long ConvertToTime() { return (long)Math.Round(myFrames * 1e7 / Rate(myType)); }
		public long ConvertToFrameCount() { return myFrames; }
		uint IEditSMPTETimecode.ConvertToFrameCount() { return (uint)myFrames; }
		void ISMPTETimecode.CreateTimecodeString(ref string text) { text = ToString(); }
		public void CreateTimecodeString(out string text) { text = ToString(); }
		public int Compare(ISMPTETimecode other) { return myFrames.CompareTo(other.ConvertToFrameCount()); }
		public void InitFromTimecode(ISMPTETimecode tc) { myType = tc.Type(); myFrames = tc.ConvertToFrameCount(); }
		public void InitFromBCD(SMPTEType type, uint bcd) { myType = type; myFrames = FramesFromBCD(type, bcd); }
		public void InitFromSettings(SMPTEType type, uint hours, uint minutes, uint seconds, uint frames) { myType = type; myFrames = Math.Max(0, FramesFromFields(type, (int)hours, (int)minutes, (int)seconds, (int)frames)); }
		public void UpdateWithFrameCount(uint frameCount) { myFrames = frameCount; }
		public uint Frames() { int h, m, s, f; Fields(out h, out m, out s, out f); return (uint)f; }
		public uint Seconds() { int h, m, s, f; Fields(out h, out m, out s, out f); return (uint)s; }
		public uint Minutes() { int h, m, s, f; Fields(out h, out m, out s, out f); return (uint)m; }
		public uint Hours() { int h, m, s, f; Fields(out h, out m, out s, out f); return (uint)h; }
		private void AddFields(int h, int m, int s, int f)
		{
			int hh, mm, ss, ff;
			Fields(out hh, out mm, out ss, out ff);
			long total = ((hh + h) * 60L + mm + m) * 60L + ss + s;
			if (total < 0) total = 0;
			myFrames = Math.Max(0, FramesFromFields(myType, (int)(total / 3600), (int)(total / 60 % 60), (int)(total % 60), 0) + ff + f);
		}
		public void AddHours(int n) { AddFields(n, 0, 0, 0); }
		public void AddMinutes(int n) { AddFields(0, n, 0, 0); }
		public void AddSeconds(int n) { AddFields(0, 0, n, 0); }
		public void AddFrames(int n) { myFrames = Math.Max(0, myFrames + n); }
		public void SubtractHours(int n) { AddHours(-n); }
		public void SubtractMinutes(int n) { AddMinutes(-n); }
		public void SubtractSeconds(int n) { AddSeconds(-n); }
		public void SubtractFrames(int n) { AddFrames(-n); }
		public void AddTime(long time) { myFrames = Math.Max(0, myFrames + (long)Math.Round(time * Rate(myType) / 1e7)); }
		public void AddTimecode(ISMPTETimecode tc) { AddFrames((int)tc.ConvertToFrameCount()); }
		public void SubtractTimecode(ISMPTETimecode tc) { AddFrames(-(int)tc.ConvertToFrameCount()); }
	}
}
