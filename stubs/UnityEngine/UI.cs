// Plain stand-in for Unity's events and UI controls (not Unity): values, events and toggle-group
// rules; nothing is drawn, and text sizes are estimated from characters and lines.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class ToggleGroup : Behaviour
	{
		public bool allowSwitchOff;
		internal Toggle[] Toggles => Engine.objects.SelectMany(o => o.components.OfType<Toggle>()).Where(t => t.group == this).ToArray();
	}

	public class Toggle : Selectable
	{
		bool on;
		public ToggleGroup group;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		// Turning one on turns the others of its group off first; the last one on in a group that
		// does not allow switch-off stays on.
		public bool isOn
		{
			get => on;
			set
			{
				if (value == on) return;
				on = value;
				if (group)
				{
					if (!on && !group.allowSwitchOff && !group.Toggles.Any(t => t.on))
					{
						on = true;
						return;
					}
					if (on)
						foreach (var t in group.Toggles)
							if (t != this) t.isOn = false;
				}
				onValueChanged.Invoke(on);
			}
		}

		public void SetIsOnWithoutNotify(bool value) => on = value;
	}

	public class Slider : Selectable
	{
		float current;
		public float minValue, maxValue = 1;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value
		{
			get => current;
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (value == current) return;
				current = value;
				onValueChanged.Invoke(current);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		public float value;
	}

	public class Image : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Behaviour
	{
		public string text = "";
		public RectTransform rectTransform => GetComponent<RectTransform>();
		string[] Lines => Regex.Replace(text, "<[^>]*>", "").Split('\n');
		public float preferredWidth => Lines.Max(l => l.Length) * 8f;
		public float preferredHeight => Lines.Length * 20f;
	}

	// Sizes its canvas as "scale with screen size, matching height" does.
	public class CanvasScaler : Behaviour
	{
		Vector2 reference;

		public Vector2 referenceResolution
		{
			get => reference;
			set
			{
				reference = value;
				var canvas = (RectTransform)transform;
				float scale = Screen.height / value.y;
				canvas.localScale = Vector3.one * scale;
				canvas.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
				canvas.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
			}
		}
	}
}
