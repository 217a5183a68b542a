/*
 * Keeps archive types by name in a process-wide singleton and remembers the order of first
 * registration, which Names and Values follow. Every access locks the dictionary. Assigning null
 * removes a name, and assigning to an existing name replaces its type while keeping its position.
 */
using CalsaVel.Vegas;
using System.Collections.Generic;

namespace CalsaVel.RaldaVo.Archive
{
	public sealed class ArchiveTypeRegistry
	{
		private static readonly ArchiveTypeRegistry instance = new ArchiveTypeRegistry();

		private readonly IList<string> typeOrder = new List<string>();
		private readonly IDictionary<string, IArchiveType> types = new Dictionary<string, IArchiveType>();

		public ArchiveTypeRegistry()
		{
		}

		public static ArchiveTypeRegistry Instance
		{
			get
			{
				return instance;
			}
		}

		public IList<string> Names
		{
			get
			{
				lock (types)
				{
					List<string> result = new List<string>(typeOrder);
					return result;
				}
			}
		}

		public IList<IArchiveType> Values
		{
			get
			{
				lock (types)
				{
					List<IArchiveType> result = new List<IArchiveType>();

					foreach (string name in typeOrder)
					{
						result.Add(this[name]);
					}

					return result;
				}
			}
		}

		public IArchiveType this[string name]
		{
			get
			{
				lock (types)
				{
					// Throws KeyNotFoundException for a name that is not registered.
					return types[name];
				}
			}
			set
			{
				lock (types)
				{
					if (value == null)
					{
						if (types.Remove(name))
						{
							typeOrder.Remove(name);
						}
					}
					else
					{
						if (!types.ContainsKey(name))
						{
							typeOrder.Add(name);
						}
						types[name] = value;
					}
				}
			}
		}
	}
}
