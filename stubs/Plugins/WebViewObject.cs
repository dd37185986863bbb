// Stand-in for the native web view plug-in (WebViewObject): no page is shown; it keeps and prints
// what it is told.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url;
	public int[] margenes;
	public bool visible;
	public List<string> toasts = new List<string>();
	public List<string> scripts = new List<string>();
	Action<string> alLlamarDesdeJS;

	public void Init(Action<string> cb) { alLlamarDesdeJS = cb; }

	public void LoadURL(string url)
	{
		this.url = url;
		print("WebViewObject.LoadURL: " + url);
	}

	public void EvaluateJS(string js) { scripts.Add(js); }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		margenes = new[] { left, top, right, bottom };
		print("WebViewObject.SetMargins: " + string.Join(",", margenes));
	}

	public void SetVisibility(bool v)
	{
		visible = v;
		print("WebViewObject.SetVisibility: " + v);
	}

	public void SetTransparent() { }

	public void Toast(string texto)
	{
		toasts.Add(texto);
		print("WebViewObject.Toast: " + texto);
	}
}
