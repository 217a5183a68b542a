using System;
using System.IO;
using log4net.ObjectRenderer;

namespace CalsaVel.RaldaVo.Tools
{
	/// <summary>
	/// Writes an exception into the log with its type, message, stack and inner exceptions.
	/// </summary>
	public class Log4NetExceptionRenderer : IObjectRenderer
	{
		public void RenderObject(RendererMap rendererMap, object obj, TextWriter writer)
		{
			for (Exception ex = obj as Exception; ex != null; ex = ex.InnerException)
			{
				writer.WriteLine("{0}: {1}", ex.GetType().FullName, ex.Message);
				if (ex.StackTrace != null)
					writer.WriteLine(ex.StackTrace);
			}
		}
	}
}
