// Stand-in for TextMeshPro (namespace TMPro): text components that hold their text and parse its <link>
// tags into textInfo.linkInfo. Nothing is laid out, so a point hits a link only as its share of the text
// rect: the rect is split into equal horizontal bands, one per visible character, from the top down.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public struct TMP_LinkInfo
	{
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;
		internal string linkID;
		public string GetLinkID() => linkID ?? "";
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public int linkCount;
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex s_Tag = new Regex("<(/?)([a-zA-Z]+)(?:=\"?([^\">]*)\"?)?[^>]*>");

		[SerializeField] string m_text = "";
		[NonSerialized] TMP_TextInfo m_TextInfo;
		[NonSerialized] string m_ParsedFor;

		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public bool richText = true;

		public TMP_TextInfo textInfo
		{
			get { ForceMeshUpdate(); return m_TextInfo; }
		}

		// Strips rich text tags, counting visible characters and recording each <link="id">text</link>.
		public void ForceMeshUpdate()
		{
			if (m_TextInfo != null && m_ParsedFor == m_text) return;
			var info = new TMP_TextInfo();
			var links = new List<TMP_LinkInfo>();
			int visible = 0, pos = 0, open = -1;
			string openId = null;
			foreach (Match m in richText ? s_Tag.Matches(m_text) : (IEnumerable<Match>)new Match[0])
			{
				visible += m.Index - pos;
				pos = m.Index + m.Length;
				if (m.Groups[2].Value != "link") continue;
				if (m.Groups[1].Value == "")
				{
					open = visible;
					openId = m.Groups[3].Value;
				}
				else if (open >= 0)
				{
					links.Add(new TMP_LinkInfo
					{
						linkID = openId, linkTextfirstCharacterIndex = open, linkTextLength = visible - open
					});
					open = -1;
				}
			}
			visible += m_text.Length - pos;
			info.characterCount = visible;
			info.linkInfo = links.ToArray();
			info.linkCount = links.Count;
			m_TextInfo = info;
			m_ParsedFor = m_text;
		}
	}

	public class TextMeshProUGUI : TMP_Text { }

	public static class TMP_TextUtilities
	{
		// Index of the link whose characters hold the point, or -1.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			var info = text.textInfo;
			var rt = text.rectTransform;
			if (info.linkCount == 0 || info.characterCount == 0 || rt == null) return -1;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, position, camera, out var local)) return -1;
			var r = rt.rect;
			if (!r.Contains(local) || r.width <= 0f || r.height <= 0f) return -1;
			int ch = Mathf.Clamp((int)((r.yMax - local.y) / r.height * info.characterCount), 0, info.characterCount - 1);
			for (int i = 0; i < info.linkCount; i++)
			{
				var l = info.linkInfo[i];
				if (ch >= l.linkTextfirstCharacterIndex && ch < l.linkTextfirstCharacterIndex + l.linkTextLength) return i;
			}
			return -1;
		}
	}
}
