using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// App texts, read once from Resources/languages: one id=text line each.
/// </summary>
public class languages {

	private static Dictionary<string, string> textos;

	/// <summary>
	/// Returns the id itself when it has no text.
	/// </summary>
	public static string getTextByID(string id)
	{
		if (textos == null)
		{
			textos = new Dictionary<string, string>();
			foreach (string linea in Resources.Load<TextAsset>("languages").text.Split('\n'))
			{
				int igual = linea.IndexOf('=');
				if (igual > 0)
					textos[linea.Substring(0, igual)] = linea.Substring(igual + 1).TrimEnd('\r');
			}
		}
		string texto;
		return textos.TryGetValue(id, out texto) ? texto : id;
	}
}
