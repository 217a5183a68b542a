using CalsaVel.Vegas;
using System;
using System.Collections.Generic;
using System.IO;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Collects groups of source-to-destination file mappings and adjusts name indices until no two
	/// sources share a destination.
	/// </summary>
	public class MediaRenamer<T>
	{
		public FileExists FileExistsDelegate { get; set; }
		private List<MediaFileGroup<T>> groups = new List<MediaFileGroup<T>>();

		public MediaRenamer()
		{
			FileExistsDelegate = File.Exists;
		}

		public MediaFileGroup<T> AddGroup(T userData)
		{
			return AddGroup(userData, DefaultFileNamers.Media);
		}

		public MediaFileGroup<T> AddGroup(T userData, IFileNamer fileNamer)
		{
			// Each group keeps the delegate current at creation; later changes to
			// FileExistsDelegate do not reach existing groups.
			MediaFileGroup<T> result = new MediaFileGroup<T>(FileExistsDelegate, fileNamer, userData);
			groups.Add(result);
			return result;
		}

		public List<MediaFileGroup<T>> Groups
		{
			get
			{
				return new List<MediaFileGroup<T>>(groups);
			}
		}

		public Dictionary<string, string> Paths
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				foreach (MediaFileGroup<T> group in groups)
				{
					foreach (KeyValuePair<string, string> path in group.Paths)
					{
						// When groups repeat a source, the first group's destination wins.
						if (!result.ContainsKey(path.Key))
						{
							result.Add(path.Key, path.Value);
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Valid only when every group is valid, each source maps to one destination, and no
		/// destination is claimed by two sources.
		/// </summary>
		public bool IsValid
		{
			get
			{
				Dictionary<string /*sourcePath*/, string /*destPath*/> srcToDest
					= new Dictionary<string, string>();

				Dictionary<string /*destPath*/, string /*sourcePath*/> destToSrc
					= new Dictionary<string, string>();

				foreach (MediaFileGroup<T> group in groups)
				{
					if (!group.isValid)
					{
						return false;
					}

					foreach (KeyValuePair<string /*sourcePath*/, string/*destPath*/> kvp in group.Paths)
					{
						string sourcePath = kvp.Key;
						string destPath = kvp.Value;

						// look for duplicate entries
						string destExisting = srcToDest.ContainsKey(sourcePath) ? srcToDest[sourcePath] : null;
						if (destExisting == null)
						{
							srcToDest.Add(sourcePath, destPath);

							// check for collisions as well
							if (destToSrc.ContainsKey(destPath))
							{
								string srcExisting = destToSrc[destPath];
								if (srcExisting == sourcePath)
								{
									throw new ApplicationException("unexpected");
								}
								return false;
							}

							destToSrc.Add(destPath, sourcePath);
						}
						else if (destPath != destExisting)
						{
							return false;
						}
					}
				}

				return true;
			}
		}

		public void MakeValid()
		{
			// we need to increment filename indices until we have a valid set filenames

			// find the src-dest mappings beforehand and make these static
			// also make any mappings using these static directories static

			// the rest can be modified by incrementing indicies

			// start by assigning all unique instances of groups to a "super group"
			List<SuperGroup<T>> superGroups = new List<SuperGroup<T>>();

			foreach (MediaFileGroup<T> group in groups)
			{
				group.FileNamer = null; // make all groups static

				SuperGroup<T> superGroup = new SuperGroup<T>();
				superGroup.groups.Add(group);
				superGroups.Add(superGroup);
			}

			// recursively merge superGroups that overlap
			bool merged;
			do
			{
				merged = false;

				// After a merge the inner loop restarts, and the outer do/while repeats until a
				// full pass merges nothing, so overlaps joined through a third group end up
				// together.
				for (int indexA = 0; indexA < superGroups.Count - 1; ++indexA)
				{
					for (int indexB = indexA + 1; indexB < superGroups.Count; ++indexB)
					{
						if (superGroups[indexA].Overlaps(superGroups[indexB]))
						{
							superGroups[indexA].groups.AddRange(superGroups[indexB].groups);
							superGroups.RemoveAt(indexB);
							merged = true;
							break;
						}
					}
				}
			}
			while (merged);

			// try to increment index to fix any conflicts

			HashSet<string> allDests = new HashSet<string>();
			foreach (SuperGroup<T> superGroup in superGroups)
			{
				// increment the index until we are valid
				int limit = superGroup.Index + 10000;
				while (superGroup.Index < limit)
				{
					superGroup.FixNamers();
					if (superGroup.IsValid && !superGroup.HasDestOverlap(allDests))
					{
						break;
					}
					++superGroup.Index;
				}

				// mark dirs as used
				foreach (var group in superGroup.groups)
				{
					// Later super groups must avoid these destinations, so earlier groups in the
					// list get the lower indices.
					allDests.UnionWith(group.Paths.Values);
				}
			}

			// if all else fails, IsValid catches problems (should always pass)
			if (!IsValid)
			{
				throw new ApplicationException("Failed to make a valid set of filenames");
			}
		}
	}
}
