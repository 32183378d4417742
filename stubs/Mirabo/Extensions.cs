// Stand-in for the Mirabo SDK's logging helpers (Extensions.RichText and the string extensions): Unity
// rich-text markup.
namespace Mirabo
{
	internal class NamespaceMarker { }
}

namespace Mirabo.Extensions
{
	public static class Extensions
	{
		public static class RichText
		{
			public static string Green(string text) => $"<color=green>{text}</color>";
		}
	}

	public static class RichTextExtensions
	{
		public static string Bold(this string text) => $"<b>{text}</b>";
		public static string DarkBlue(this string text) => $"<color=darkblue>{text}</color>";
	}
}
