// Stand-in for the game engine's object model (UnityEngine): objects, game objects and their
// components, with destroys that take effect at the end of the frame as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;

		internal bool destroyed;

		public virtual string name
		{
			get { return this.objectName; }
			set { this.objectName = value; }
		}

		public static void Destroy(Object obj)
		{
			EngineHost.DestroyLater(obj);
		}

		/// <summary>
		/// Copies a game object with its children and components; references inside the copy point
		/// at the copied parts.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, parent, map);
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				Component component = pair.Value as Component;
				if(component != null)
				{
					component.Remap(map);
				}
			}
			foreach(Object value in new List<Object>(map.Values))
			{
				MonoBehaviour behaviour = value as MonoBehaviour;
				if(behaviour != null)
				{
					// Awake goes to every copied behaviour, even one whose game object is
					// inactive; the engine sends it only once that object is active in the
					// hierarchy.
					EngineHost.Send(behaviour, "Awake");
				}
			}
			return copy;
		}

		private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			copy.transform.localScale = original.transform.localScale;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach(Component component in original.components)
			{
				if(!(component is Transform))
				{
					// Fields are copied shallowly by MemberwiseClone, so a list or other field
					// that is not an engine object stays shared between original and copy; the
					// engine instead gives the copy its own copies of serialized fields.
					Component clone = (Component)component.MemberwiseCloneComponent();
					clone.gameObject = copy;
					copy.components.Add(clone);
					EngineHost.Register(clone);
					map[component] = clone;
				}
			}
			foreach(Transform child in new List<Transform>(original.transform.children))
			{
				CopyTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Component
		{
			return EngineHost.Find<T>(includeInactive);
		}

		public override bool Equals(object other)
		{
			// Plain reference equality, so a destroyed object does not Equals null here, while in
			// the engine Equals agrees with ==.
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return this.name + " (" + this.GetType().Name + ")";
		}

		// A destroyed object compares equal to null, as engine scripts expect.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if(aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}
	}

	public class GameObject : Object
	{
		private bool active = true;

		internal List<Component> components = new List<Component>();

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			EngineHost.Register(this);
			this.transform = this.AddComponent<Transform>();
		}

		public bool activeSelf
		{
			get { return this.active; }
		}

		public bool activeInHierarchy
		{
			get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			this.active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			this.components.Add(component);
			EngineHost.Register(component);
			if(component is MonoBehaviour)
			{
				// Sent at once, even when this game object is inactive; the engine waits until it
				// is active in the hierarchy.
				EngineHost.Send(component, "Awake");
			}
			return component;
		}

		public T GetComponent<T>()
		{
			foreach(Component component in this.components)
			{
				if(component is T && !component.destroyed)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = this.GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			this.Collect(found, includeInactive);
			return found.ToArray();
		}

		private void Collect<T>(List<T> found, bool includeInactive)
		{
			if(!includeInactive && !this.activeInHierarchy)
			{
				return;
			}
			foreach(Component component in this.components)
			{
				if(component is T && !component.destroyed)
				{
					found.Add((T)(object)component);
				}
			}
			foreach(Transform child in this.transform.children)
			{
				child.gameObject.Collect(found, includeInactive);
			}
		}

		/// <summary>
		/// Calls the named method on every component that has it, as the engine's input does for a
		/// touch.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach(Component component in new List<Component>(this.components))
			{
				EngineHost.Send(component, methodName, value);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return this.gameObject.transform; }
		}

		public override string name
		{
			get { return this.gameObject.name; }
			set { this.gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return this.gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return this.gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return this.gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		internal object MemberwiseCloneComponent()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Points a copy's references to parts of the copied tree at their copies.
		/// </summary>
		internal virtual void Remap(Dictionary<Object, Object> map)
		{
			for(Type type = this.GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(this);
					Object mapped;
					if(value is Object && map.TryGetValue((Object)value, out mapped))
					{
						field.SetValue(this, mapped);
					}
					else if(value is Object[] && field.FieldType.GetElementType() != null)
					{
						Array source = (Array)value;
						Array copy = Array.CreateInstance(field.FieldType.GetElementType(), source.Length);
						for(int i = 0; i < source.Length; i++)
						{
							Object item = (Object)source.GetValue(i);
							copy.SetValue(item != null && map.TryGetValue(item, out mapped) ? mapped : item, i);
						}
						field.SetValue(this, copy);
					}
				}
			}
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;

		internal List<Transform> children = new List<Transform>();

		/// <summary>
		/// A plain field holding a world position: moving the parent does not move the children,
		/// unlike the engine's, where a child follows its parent.
		/// </summary>
		public Vector3 position;

		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return this.parentTransform; }
			set
			{
				if(this.parentTransform != null)
				{
					this.parentTransform.children.Remove(this);
				}
				this.parentTransform = value;
				if(value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public int childCount
		{
			get { return this.children.Count; }
		}

		public Transform GetChild(int index)
		{
			return this.children[index];
		}

		/// <summary>
		/// The child with this name; a path with slashes goes down through children.
		/// </summary>
		public Transform Find(string path)
		{
			Transform found = this;
			foreach(string part in path.Split('/'))
			{
				found = found.children.Find(c => c.name == part);
				if(found == null)
				{
					return null;
				}
			}
			return found;
		}

		internal override void Remap(Dictionary<Object, Object> map)
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this);
		}
	}
}
