// Stand-in for the Unity engine (UnityEngine.dll): objects, components and game objects, with only
// the members the scripts call. The frame loop is in Motor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's objects, components and game objects; activating, adding a component,
	/// enabling or reparenting calls Motor.Refrescar at once.
	/// </summary>
	public class Object
	{
		public string name;

		/// <summary>
		/// Destroys immediately, whereas Unity waits until the frame ends, and ignores a component,
		/// which Unity would remove.
		/// </summary>
		public static void Destroy(Object obj)
		{
			(obj as GameObject)?.Destruir();
		}

		/// <summary>
		/// Clones a game object with its children and components; fields of the clone that pointed
		/// inside the original point at the matching parts of the clone.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var mapa = new Dictionary<Object, Object>();
			// Only a GameObject can be cloned: a component throws InvalidCastException here,
			// whereas Unity clones the component's object and returns the matching copy.
			GameObject copia = ((GameObject)(object)original).Clonar(mapa);
			copia.name = original.name + "(Clone)";
			foreach (Object o in mapa.Values)
			{
				if (!(o is Component c))
					continue;
				for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(c) is Object v && mapa.TryGetValue(v, out Object nuevo))
							f.SetValue(c, nuevo);
			}
			Motor.Refrescar(copia);
			return (T)(object)copia;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		internal virtual Component Copiar() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		bool habilitado = true;
		public bool enabled
		{
			get { return habilitado; }
			set { habilitado = value; if (gameObject != null) Motor.Refrescar(gameObject); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool despierto, activo, iniciado;

		public Coroutine StartCoroutine(IEnumerator rutina)
		{
			return Motor.Iniciar(this, rutina);
		}

		public Coroutine StartCoroutine(string metodo, object valor)
		{
			return Motor.Iniciar(this, Motor.Llamar(this, metodo, valor) as IEnumerator);
		}

		public void StopCoroutine(IEnumerator rutina)
		{
			Motor.Parar(this, rutina);
		}

		public static void print(object mensaje)
		{
			Debug.Log(mensaje);
		}

		internal override Component Copiar()
		{
			var copia = (MonoBehaviour)base.Copiar();
			copia.despierto = copia.activo = copia.iniciado = false;
			return copia;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> hijos = new List<Transform>();
		Transform padre;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return padre; }
			set { SetParent(value); }
		}

		public void SetParent(Transform nuevo)
		{
			Colgar(nuevo);
			Motor.Refrescar(gameObject);
		}

		/// <summary>Changes the parent without telling the scripts, for a copy still being built.</summary>
		internal void Colgar(Transform nuevo)
		{
			if (padre != null)
				padre.hijos.Remove(this);
			padre = nuevo;
			if (nuevo != null)
				nuevo.hijos.Add(this);
		}

		public IEnumerator GetEnumerator() { return hijos.ToList().GetEnumerator(); }

		internal override Component Copiar()
		{
			var copia = (Transform)base.Copiar();
			copia.hijos = new List<Transform>();
			copia.padre = null;
			return copia;
		}
	}

	/// <summary>
	/// rect is the position and size in the parent's space; there is no layout, so the world
	/// corners are the rect moved by every parent's rect.
	/// </summary>
	public class RectTransform : Transform
	{
		/// <summary>
		/// A writable field here, while Unity's rect is read-only.
		/// </summary>
		public Rect rect = new Rect(0, 0, 100, 100);
		public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;

		public void GetWorldCorners(Vector3[] esquinas)
		{
			float x = rect.x, y = rect.y;
			for (var p = parent as RectTransform; p != null; p = p.parent as RectTransform)
			{
				x += p.rect.x;
				y += p.rect.y;
			}
			esquinas[0] = new Vector3(x, y, 0);
			esquinas[1] = new Vector3(x, y + rect.height, 0);
			esquinas[2] = new Vector3(x + rect.width, y + rect.height, 0);
			esquinas[3] = new Vector3(x + rect.width, y, 0);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> componentes = new List<Component>();
		bool activo, destruido;

		public GameObject(string name = "GameObject", bool activo = true)
		{
			this.name = name;
			this.activo = activo;
			// Each new object gets a RectTransform, while Unity gives it a plain Transform.
			componentes.Add(new RectTransform { gameObject = this });
		}

		public Transform transform { get { return (Transform)componentes[0]; } }
		public bool activeSelf { get { return activo; } }
		public bool activeInHierarchy
		{
			get { return activo && !destruido && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool valor)
		{
			activo = valor;
			Motor.Refrescar(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			componentes.Add(c);
			if (c is MonoBehaviour mb)
				Motor.Registrar(mb);
			Motor.Refrescar(this);
			return c;
		}

		public T GetComponent<T>() { return componentes.OfType<T>().FirstOrDefault(); }

		public T[] GetComponents<T>() { return componentes.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var lista = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				lista.AddRange(componentes.OfType<T>());
				foreach (Transform hijo in transform)
					lista.AddRange(hijo.gameObject.GetComponentsInChildren<T>(includeInactive));
			}
			return lista.ToArray();
		}

		/// <summary>
		/// Calls the method on every script of this object that has it; an IEnumerator answer runs
		/// as a coroutine. A typed argument is converted to the parameter's type.
		/// </summary>
		public void SendMessage(string metodo, object valor = null)
		{
			bool recibido = false;
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			{
				if (Motor.Buscar(mb.GetType(), metodo) == null)
					continue;
				recibido = true;
				if (Motor.Llamar(mb, metodo, valor) is IEnumerator rutina)
					mb.StartCoroutine(rutina);
			}
			if (!recibido)
				Debug.LogError("SendMessage " + metodo + " has no receiver!");
		}

		internal GameObject Clonar(Dictionary<Object, Object> mapa)
		{
			var copia = new GameObject(name, activo);
			copia.componentes.Clear();
			mapa[this] = copia;
			foreach (Component c in componentes)
			{
				Component nuevo = c.Copiar();
				nuevo.gameObject = copia;
				copia.componentes.Add(nuevo);
				mapa[c] = nuevo;
				if (nuevo is MonoBehaviour mb)
					Motor.Registrar(mb);
			}
			foreach (Transform hijo in transform)
				hijo.gameObject.Clonar(mapa).transform.Colgar(copia.transform);
			return copia;
		}

		internal void Destruir()
		{
			destruido = true;
			Motor.Refrescar(this);
			transform.SetParent(null);
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true))
				Motor.Quitar(mb);
		}
	}
}
