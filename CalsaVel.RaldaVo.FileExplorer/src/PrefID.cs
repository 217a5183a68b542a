/*
 * COM-visible uint preference identifiers; DoubleClickLoadsTrimmer, value 0, is the only member.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("459A997F-59EC-4C5C-B45A-70D2FE8C9796"),
	ComVisible(true)]
	public enum PrefID : uint
	{
	    	DoubleClickLoadsTrimmer = 0,
 	}
}
