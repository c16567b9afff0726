// The query tree's icons are missing art: blank 16x16 placeholders under Resources/, held as
// WPF resources of this assembly. Each member names one of them.
namespace WpfControlLibrary.Properties
{
	/// <summary>
	/// Names the icons of the query tree.
	/// </summary>
	internal static class Resources
	{
		internal const string MyQ = "Resources/MyQ.png";
		internal const string TeamQ = "Resources/TeamQ.png";
		internal const string Folder = "Resources/Folder.png";
		internal const string FView = "Resources/FView.png";
		internal const string DView = "Resources/DView.png";
		internal const string HView = "Resources/HView.png";
	}
}
