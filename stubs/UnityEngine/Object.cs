// Stand-in for the Unity engine (UnityEngine): the object model (Object, Component, Behaviour, MonoBehaviour, GameObject, Transform).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextInstanceId = 1;

		int instanceId = nextInstanceId++;
		string objectName = string.Empty;

		// Set once the object is destroyed: from then on it compares equal to null, as in Unity.
		internal bool isDestroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// Instantiate of an asset that is not a GameObject (a material, a text): a shallow copy.
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = nextInstanceId++;
			copy.name = name + "(Clone)";
			return copy;
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.isDestroyed;
			bool yNull = (object)y == null || y.isDestroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.isDestroyed;
		}

		// Destroyed at the end of the frame (OnDisable, OnDestroy), as Unity does.
		public static void Destroy(Object obj)
		{
			PlayerLoop.MarkForDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).gameObject;
			if ((object)go != null)
				go.transform.root.gameObject.keptOnLoad = true;
		}

		// Clones a GameObject hierarchy (or the hierarchy of a component's GameObject); references inside it point to the clones.
		public static Object Instantiate(Object original)
		{
			return PlayerLoop.Instantiate(original);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in PlayerLoop.LiveComponents())
			{
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
					return c;
			}
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Component c in PlayerLoop.LiveComponents())
			{
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
					found.Add(c);
			}
			return found.ToArray();
		}
	}

	public partial class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return (object)owner == null ? null : owner.transform; }
		}

		public override string name
		{
			get { return (object)owner == null ? base.name : owner.name; }
			set
			{
				if ((object)owner != null)
					owner.name = value;
				else
					base.name = value;
			}
		}

		// Unity 4's shortcut to the Renderer on the same object (null when there is none).
		public Renderer renderer
		{
			get { return owner.GetComponent<Renderer>(); }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return owner.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return owner.GetComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return owner.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public partial class Behaviour : Component
	{
		internal bool isEnabled = true;

		// Turning a behaviour on or off calls OnEnable / OnDisable when its GameObject is live.
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				if (value)
					PlayerLoop.ActivateComponent(this);
				else
					PlayerLoop.DisableComponent(this);
			}
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
