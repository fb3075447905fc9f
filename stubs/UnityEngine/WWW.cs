// Stand-in for UnityEngine.WWW: the web is a folder (Engine.webPath); a URL answers with the file <webPath>/<host>/<path> on the next frame, else a network error.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly int m_frame;
		byte[] m_bytes;
		string m_error;
		bool m_answered;
		public string url { get; }

		public WWW(string url) { this.url = url; m_frame = Time.frameCount; }

		public bool isDone => Time.frameCount > m_frame;
		public override bool keepWaiting => !isDone;
		public string text => Answer() ? Encoding.UTF8.GetString(m_bytes) : "";
		public string error { get { Answer(); return m_error; } }
		/// <summary>
		/// Dispose does nothing here, while Unity's Dispose ends the request and frees it.
		/// </summary>
		public void Dispose() { }

		bool Answer()
		{
			if (!isDone) return false;
			if (!m_answered)
			{
				m_answered = true;
				try
				{
					var u = new Uri(url);
					var f = Path.Combine(Engine.webPath, u.Host, Uri.UnescapeDataString(u.AbsolutePath).TrimStart('/'));
					if (File.Exists(f)) m_bytes = File.ReadAllBytes(f);
					else m_error = "network error";
				}
				catch (Exception e) { m_error = "network error: " + e.Message; }
			}
			return m_bytes != null;
		}

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
	}
}
