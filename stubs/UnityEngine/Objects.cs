// Plain stand-in for the Unity engine's object model (not Unity): objects, game objects,
// components, behaviours and transforms, with the members the scripts and the player call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object compares equal to null, as in Unity.
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => (a || b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

		public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			var copy = original.Copy();
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (copy.activeSelf)
				Engine.Enable(copy);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		internal int layer;
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; private set; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.objects.Add(this);
			foreach (var type in components)
				if (type != typeof(RectTransform))
					AddComponent(type);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelf = value;
			// Deactivating calls nothing here; Unity calls OnDisable on the object's enabled
			// behaviours.
			if (!was && activeInHierarchy)
				Engine.Enable(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			// Only OnEnable is called here, and only on an active object; Unity calls Awake before
			// OnEnable on an added component.
			if (c is MonoBehaviour && activeInHierarchy)
				Engine.Call(c, "OnEnable");
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>()
		{
			var found = GetComponent<T>();
			foreach (var child in transform.children)
				if (found == null && child.gameObject.activeSelf)
					found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

		// A deep copy: components (their events start empty) and children; the copy is a scene root.
		internal GameObject Copy()
		{
			var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
			copy.components.Clear();
			foreach (var c in components)
				copy.Attach(c.Clone());
			copy.transform = (Transform)copy.components[0];
			foreach (var child in transform.children)
				child.gameObject.Copy().transform.SetParentRaw(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

		internal virtual Component Clone()
		{
			var c = (Component)MemberwiseClone();
			for (var type = GetType(); type != null; type = type.BaseType)
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType))
						field.SetValue(c, Activator.CreateInstance(field.FieldType));
			return c;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field here, so changing it calls neither OnEnable nor OnDisable, as
		/// Unity's enabled property does.
		/// </summary>
		public bool enabled = true;
		internal bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);

		public void Invoke(string methodName, float time) => Engine.Later(this, methodName, time);

		internal override Component Clone()
		{
			var c = (MonoBehaviour)base.Clone();
			c.started = false;
			return c;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum Space { Self }

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	public class HideInInspector : Attribute { }

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Only a direct child's name matches here; Unity's Transform.Find also takes a path such
		/// as "a/b".
		/// </summary>
		public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 position
		{
			get => parentTransform ? parentTransform.TransformPoint(localPosition) : localPosition;
			set => localPosition = parentTransform ? parentTransform.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
			set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
		}

		public Vector3 lossyScale => parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

		// Keeps the world position, rotation and scale.
		public void SetParent(Transform p)
		{
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			SetParentRaw(p);
			position = worldPosition;
			rotation = worldRotation;
			localScale = Vector3.Scale(worldScale, Inverse(p ? p.lossyScale : Vector3.one));
		}

		internal void SetParentRaw(Transform p)
		{
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
		}

		public void Translate(Vector3 translation, Space relativeTo) => position += rotation * translation;

		internal Vector3 TransformPoint(Vector3 v)
		{
			var p = localPosition + localRotation * Vector3.Scale(localScale, v);
			return parentTransform ? parentTransform.TransformPoint(p) : p;
		}

		internal Vector3 InverseTransformPoint(Vector3 world)
		{
			var p = parentTransform ? parentTransform.InverseTransformPoint(world) : world;
			return Vector3.Scale(Quaternion.Inverse(localRotation) * (p - localPosition), Inverse(localScale));
		}

		// A zero scale (a hidden panel) has no inverse; its children keep a zero offset.
		static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

		internal override Component Clone()
		{
			var t = (Transform)base.Clone();
			t.parentTransform = null;
			t.children = new List<Transform>();
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchorMin = new Vector2(.5f, .5f), anchorMax = new Vector2(.5f, .5f);

		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		/// <summary>
		/// The rect here is sizeDelta centred on the position, whatever the anchors; in Unity,
		/// stretched anchors, as on Panel_Header, add the parent's size to it.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
