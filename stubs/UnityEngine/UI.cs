// Stand-in for Unity's UI, event, TextMesh Pro and old script runtime assemblies: the members the
// scripts call. Controls raise onValueChanged when their value is set, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public class UnityEvent<T>
	{
		List<Action<T>> oyentes = new List<Action<T>>();
		public void AddListener(Action<T> oyente) { oyentes.Add(oyente); }
		public void Invoke(T valor) { foreach (Action<T> o in oyentes.ToArray()) o(valor); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 delta;
	}
}

namespace UnityEngine.Networking
{
	public class UnityWebRequest { }
}

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
	}

	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class InputField : MonoBehaviour
	{
		public string text = string.Empty;
	}

	/// <summary>A control whose value raises onValueChanged when it is set.</summary>
	public class Selectable<T> : MonoBehaviour
	{
		protected T valor;
		public UnityEvent<T> onValueChanged = new UnityEvent<T>();

		protected void Cambiar(T nuevo)
		{
			valor = nuevo;
			onValueChanged.Invoke(nuevo);
		}
	}

	public class Slider : Selectable<float>
	{
		/// <summary>
		/// Every set raises onValueChanged, even with an unchanged value, and nothing clamps it.
		/// Unity's Slider clamps to its range and raises only on a change.
		/// </summary>
		public float value { get { return valor; } set { Cambiar(value); } }
	}

	public class Toggle : Selectable<bool>
	{
		/// <summary>
		/// Raises on every set too, whereas Unity's Toggle raises only when isOn changes.
		/// </summary>
		public bool isOn { get { return valor; } set { Cambiar(value); } }
	}

	/// <summary>A drag moves the content: velocity follows the pointer and onValueChanged is raised.</summary>
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform viewport;
		public Vector2 velocity;
		public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

		protected virtual void Start() { }

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData)
		{
			velocity = eventData.delta;
			onValueChanged.Invoke(velocity);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { velocity = Vector2.zero; }
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.MonoBehaviour
	{
		public string text = string.Empty;
		public void SetText(string texto) { text = texto; }
	}

	public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityScript.Lang
{
	public class Array
	{
		ArrayList lista = new ArrayList();
		public int length { get { return lista.Count; } }
		public object this[int i] { get { return lista[i]; } set { lista[i] = value; } }
		public void push(object valor) { lista.Add(valor); }
		public void RemoveAt(int i) { lista.RemoveAt(i); }
	}
}

namespace Boo.Lang
{
	public static class Builtins
	{
		public static void print(object mensaje) { UnityEngine.Debug.Log(mensaje); }
	}
}
