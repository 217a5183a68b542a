/*
 * COM list of MediaRegionInfo structs: read by index with GetCount and GetItem, append with Add,
 * or insert before an existing index with InsertItem.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("2D739873-3096-43F3-93A8-C1581C310428"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
	ComVisible(true)]
	public interface IRegionList
	{
		Int32 GetCount();
		void GetItem(Int32 index, out MediaRegionInfo region);

		void Add(ref MediaRegionInfo region);

		void InsertItem(Int32 before, ref MediaRegionInfo region);
	}
}
