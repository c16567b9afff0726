using System;
using System.Windows.Media.Imaging;

namespace WpfControlLibrary
{
	/// <summary>
	/// Loads an icon that Properties.Resources names.
	/// </summary>
	internal static class DisplayImage
	{
		internal static BitmapSource GetImageSource(string resource)
		{
			return new BitmapImage(new Uri("pack://application:,,,/WpfControlLibrary;component/" + resource));
		}
	}
}
