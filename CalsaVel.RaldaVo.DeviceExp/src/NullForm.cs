using System.Windows.Forms;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// A form that is never shown: its window is the module's target for worker callbacks and
	/// device notices on the UI thread.
	/// </summary>
	public class NullForm : Form
	{
		public NullForm()
		{
			ShowInTaskbar = false;
			FormBorderStyle = FormBorderStyle.None;
			CreateHandle();
		}
	}
}
