// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3, EventHitBuilder): nothing is sent;
// the session state and each hit are kept and printed.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public bool sesionIniciada;
	public List<string> hits = new List<string>();

	public void StartSession() { sesionIniciada = true; print("GoogleAnalyticsV3.StartSession"); }

	public void StopSession() { sesionIniciada = false; print("GoogleAnalyticsV3.StopSession"); }

	public void LogScreen(string pantalla) { Anotar("screen " + pantalla); }

	public void LogEvent(EventHitBuilder evento)
	{
		Anotar("event " + evento.categoria + "/" + evento.accion + "/" + evento.etiqueta);
	}

	void Anotar(string hit)
	{
		hits.Add(hit);
		print("GoogleAnalyticsV3: " + hit);
	}
}

public class EventHitBuilder
{
	public string categoria, accion, etiqueta;

	public EventHitBuilder SetEventCategory(string c) { categoria = c; return this; }
	public EventHitBuilder SetEventAction(string a) { accion = a; return this; }
	public EventHitBuilder SetEventLabel(string l) { etiqueta = l; return this; }
}
