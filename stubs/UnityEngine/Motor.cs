// Stand-in for the Unity engine's player loop. The host (escena, tests) calls Fotograma for each
// frame and Salir on quit; Unity's order: Awake and OnEnable on activation, Start before the first
// Update, then Update, the coroutines and LateUpdate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour duenyo;
		internal IEnumerator rutina;
		internal object espera;
		internal float hasta;
		internal bool terminada;

		internal void Avanzar()
		{
			if (espera is WWW www && !www.isDone || espera is Coroutine c && !c.terminada || Time.time < hasta)
				return;
			try
			{
				terminada = !rutina.MoveNext();
			}
			catch (Exception e)
			{
				terminada = true;
				Debug.LogError(e);
			}
			espera = terminada ? null : rutina.Current;
			if (espera is WaitForSeconds w)
				hasta = Time.time + w.segundos;
		}
	}

	public static class Motor
	{
		static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		static List<Coroutine> rutinas = new List<Coroutine>();
		static Dictionary<string, MethodInfo> metodos = new Dictionary<string, MethodInfo>();
		internal static Stopwatch reloj = Stopwatch.StartNew();
		internal static float ultimo, delta;

		internal static void Registrar(MonoBehaviour mb) { scripts.Add(mb); }

		internal static void Quitar(MonoBehaviour mb) { scripts.Remove(mb); }

		/// <summary>
		/// Brings the scripts under raiz up to date after an activation change: Awake for each
		/// newly active one, then OnEnable or OnDisable; leaving the hierarchy stops coroutines.
		/// </summary>
		internal static void Refrescar(GameObject raiz)
		{
			MonoBehaviour[] lista = raiz.GetComponentsInChildren<MonoBehaviour>(true);
			foreach (MonoBehaviour mb in lista)
			{
				if (mb.gameObject.activeInHierarchy && !mb.despierto)
				{
					mb.despierto = true;
					Llamar(mb, "Awake");
				}
			}
			foreach (MonoBehaviour mb in lista)
			{
				bool debe = mb.despierto && mb.gameObject.activeInHierarchy && mb.enabled;
				if (debe == mb.activo)
					continue;
				mb.activo = debe;
				Llamar(mb, debe ? "OnEnable" : "OnDisable");
				if (!mb.gameObject.activeInHierarchy)
					foreach (Coroutine c in rutinas.Where(r => r.duenyo == mb))
						c.terminada = true;
			}
		}

		/// <summary>Runs one frame.</summary>
		public static void Fotograma()
		{
			float ahora = (float)reloj.Elapsed.TotalSeconds;
			delta = ahora - ultimo;
			ultimo = ahora;
			foreach (MonoBehaviour mb in scripts.ToArray())
			{
				if (mb.activo && !mb.iniciado)
				{
					mb.iniciado = true;
					if (Llamar(mb, "Start") is IEnumerator rutina)
						mb.StartCoroutine(rutina);
				}
			}
			Cada("Update");
			foreach (Coroutine c in rutinas.ToArray())
				if (!c.terminada)
					c.Avanzar();
			rutinas.RemoveAll(c => c.terminada);
			Cada("LateUpdate");
		}

		/// <summary>Quits: OnApplicationQuit on every script.</summary>
		public static void Salir()
		{
			foreach (MonoBehaviour mb in scripts.ToArray())
				Llamar(mb, "OnApplicationQuit");
		}

		/// <summary>Forgets the scene, so that a new one can be built.</summary>
		public static void Reiniciar()
		{
			scripts.Clear();
			rutinas.Clear();
		}

		static void Cada(string metodo)
		{
			foreach (MonoBehaviour mb in scripts.ToArray())
				if (mb.activo && mb.iniciado)
					Llamar(mb, metodo);
		}

		internal static Coroutine Iniciar(MonoBehaviour mb, IEnumerator rutina)
		{
			if (rutina == null)
				return null;
			var c = new Coroutine { duenyo = mb, rutina = rutina };
			c.Avanzar();
			if (!c.terminada)
				rutinas.Add(c);
			return c;
		}

		internal static void Parar(MonoBehaviour mb, IEnumerator rutina)
		{
			foreach (Coroutine c in rutinas.Where(r => r.duenyo == mb && r.rutina == rutina))
				c.terminada = true;
		}

		internal static MethodInfo Buscar(Type tipo, string nombre)
		{
			string clave = tipo.FullName + "." + nombre;
			if (!metodos.TryGetValue(clave, out MethodInfo m))
			{
				for (Type t = tipo; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == nombre && x.GetParameters().Length <= 1);
				metodos[clave] = m;
			}
			return m;
		}

		/// <summary>
		/// Calls a script's method by name, as Unity calls its messages; an exception is logged and
		/// the frame goes on.
		/// </summary>
		internal static object Llamar(MonoBehaviour mb, string nombre, object valor = null)
		{
			MethodInfo m = Buscar(mb.GetType(), nombre);
			if (m == null)
				return null;
			ParameterInfo[] p = m.GetParameters();
			object[] args = p.Length == 0 ? null : new[] { valor == null || p[0].ParameterType.IsInstanceOfType(valor) ? valor
				: Convert.ChangeType(valor, p[0].ParameterType, CultureInfo.InvariantCulture) };
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}
	}
}
