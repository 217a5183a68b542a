/*
 * COM-visible uint enum of font identifiers; DEFAULT, value 0, is its only member.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("D52BA937-46E4-432C-B0D5-65A9DB2E6FEA"),
	ComVisible(true)]
	public enum AppFontID : uint
	{
    		DEFAULT = 0,
	}
}
