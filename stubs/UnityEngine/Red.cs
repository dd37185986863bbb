// Stand-in for the Unity engine's WWW and WWWForm: real HTTP, GET or POST, in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public string url;
		volatile bool hecho;
		byte[] datos = new byte[0];
		public string error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Descargar(postData, headers));
		}

		void Descargar(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var peticion = (HttpWebRequest)WebRequest.Create(url);
				if (postData != null)
				{
					peticion.Method = "POST";
					foreach (var h in headers ?? new Dictionary<string, string>())
						if (h.Key == "Content-Type")
							peticion.ContentType = h.Value;
						else
							peticion.Headers[h.Key] = h.Value;
					using (Stream s = peticion.GetRequestStream())
						s.Write(postData, 0, postData.Length);
				}
				using (WebResponse r = peticion.GetResponse())
					datos = Leer(r);
			}
			catch (WebException e) when (e.Response is HttpWebResponse r)
			{
				error = (int)r.StatusCode + " " + r.StatusDescription;
				datos = Leer(r);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			hecho = true;
		}

		static byte[] Leer(WebResponse r)
		{
			using (var m = new MemoryStream())
			{
				r.GetResponseStream().CopyTo(m);
				return m.ToArray();
			}
		}

		public bool isDone { get { return hecho; } }
		public byte[] bytes { get { return datos; } }
		public string text { get { return Encoding.UTF8.GetString(datos); } }

		/// <summary>
		/// When the data are not an image this stub gives null, unlike Unity, which gives a small
		/// question-mark texture.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				return t.LoadImage(datos) ? t : null;
			}
		}

		/// <summary>
		/// Does nothing here, unlike Unity, where Dispose stops a download still running.
		/// </summary>
		public void Dispose() { }

		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}

	public class WWWForm
	{
		List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { campos.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", campos.Select(c => Uri.EscapeDataString(c.Key) + "=" + Uri.EscapeDataString(c.Value)))); }
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
