/*
 * Shows or hides the moving glow part inside a WPF ProgressBar's control template, found by part
 * name; a bar with no template or no such part is left unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.RaldaVo.Archive
{
	public static class ProgressBarHelper
	{
		public static void ChangeProgressBarAnimationVisibility(ProgressBar progressBar, bool enable)
		{
			if (GetAnimationElement(progressBar) is UIElement animationElement)
				animationElement.Visibility = enable ? Visibility.Visible : Visibility.Collapsed;
		}

		private static object GetAnimationElement(ProgressBar progressBar)
		{
			var template = progressBar.Template;
			if (template == null)
				return null;

			// Tries PART_GlowRect first, then Animation; FindName returns null when the applied
			// template has no element of that name.
			object animationElement = template.FindName("PART_GlowRect", (FrameworkElement)progressBar);

			if (animationElement == null)
				animationElement = template.FindName("Animation", (FrameworkElement)progressBar);

			return animationElement;
		}
	}
}
