using UnityEngine;

namespace Quatelix
{
	/// <summary>
	/// Opens a network's web share page with the escaped text.
	/// </summary>
	public class UtilShare
	{
		public static void Facebook(string url)
		{
			Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + WWW.EscapeURL(url));
		}

		public static void Twitter(string text)
		{
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(text));
		}

		public static void Weibo(string url)
		{
			Application.OpenURL("http://service.weibo.com/share/share.php?url=" + WWW.EscapeURL(url));
		}
	}
}
