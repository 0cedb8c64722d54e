// Stand-in for Unity's UI, event system and UnityEvent (namespaces UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.Events): only the members that the app's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { foreach (UnityAction call in _listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in _listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	public class CanvasRenderer : Component
	{
		private float _alpha = 1;
		public float GetAlpha() { return _alpha; }
		public void SetAlpha(float alpha) { _alpha = alpha; }
	}

	public class Graphic : UIBehaviour
	{
		private static readonly List<Graphic> _fading = new List<Graphic>();
		private float _from;
		private float _to;
		private float _duration;
		private float _elapsed;

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
		}

		/// <summary>Moves the renderer's alpha over the time, frame by frame; at once on an inactive object, as Unity does.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			_fading.Remove(this);
			_from = canvasRenderer.GetAlpha();
			_to = alpha;
			_duration = duration;
			_elapsed = 0;
			if (_from == _to) return;
			if (duration <= 0 || !gameObject.activeInHierarchy) canvasRenderer.SetAlpha(alpha);
			else _fading.Add(this);
		}

		/// <summary>A fade whose object goes inactive stops where it is.</summary>
		internal static void Tick(float deltaTime)
		{
			foreach (Graphic graphic in _fading.ToArray())
			{
				if (!graphic.gameObject.activeInHierarchy)
				{
					_fading.Remove(graphic);
					continue;
				}
				graphic._elapsed += deltaTime;
				float t = Math.Min(1f, graphic._elapsed / graphic._duration);
				graphic.canvasRenderer.SetAlpha(graphic._from + (graphic._to - graphic._from) * t);
				if (t >= 1) _fading.Remove(graphic);
			}
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool interactable = true;
		/// <summary>
		/// Pointer down and up do nothing in this stub, whereas Unity's Selectable also updates its
		/// selection and its visual transition state.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class InputField : Selectable
	{
		private string _text = string.Empty;
		public UnityEvent<string> onValueChange = new UnityEvent<string>();

		/// <summary>A change fires onValueChange.</summary>
		public string text
		{
			get { return _text; }
			set
			{
				if (_text == value) return;
				_text = value;
				onValueChange.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		private float _value;
		public float minValue;
		public float maxValue = 1;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		/// <summary>Kept between minValue and maxValue; a change fires onValueChanged.</summary>
		public float value
		{
			get { return _value; }
			set
			{
				value = Math.Max(minValue, Math.Min(maxValue, value));
				if (_value == value) return;
				_value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	/// <summary>No inertia is simulated: the player moves the content and fires onValueChanged.</summary>
	public class ScrollRect : UIBehaviour
	{
		public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
		/// <summary>
		/// StopMovement does nothing here, whereas Unity's stops the scroll view's movement by
		/// zeroing its velocity.
		/// </summary>
		public void StopMovement() { }
	}

	/// <summary>While disabled, the player refuses touches.</summary>
	public class GraphicRaycaster : Behaviour
	{
	}
}
