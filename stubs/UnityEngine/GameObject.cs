// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activity and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform transformComponent;
		internal bool isActiveSelf = true;
		// Kept across scene loads (DontDestroyOnLoad on the root).
		internal bool keptOnLoad;
		// A prefab template (player's prefab table): never awake, never updated, only cloned.
		internal bool isAsset;
		// Built by the player from its tables (see PlayerLoop.ComponentProvider).
		internal bool isWired;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transformComponent = new Transform();
			transformComponent.owner = this;
			components.Add(transformComponent);
			PlayerLoop.Register(this);
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return isActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformComponent; (object)t != null; t = t.parentTransform)
				{
					if (!t.owner.isActiveSelf)
						return false;
				}
				return true;
			}
		}

		// Live: part of the running world (not a prefab template, not destroyed), active in the hierarchy.
		internal bool IsRunning
		{
			get { return !isDestroyed && activeInHierarchy && !transformComponent.root.owner.isAsset; }
		}

		public void SetActive(bool value)
		{
			if (isActiveSelf == value)
				return;
			bool wasRunning = IsRunning;
			isActiveSelf = value;
			bool running = IsRunning;
			if (running && !wasRunning)
				PlayerLoop.Activate(this);
			else if (wasRunning && !running)
				PlayerLoop.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = AttachComponent(componentType);
			PlayerLoop.ActivateComponent(c);
			return c;
		}

		// Unity 4's AddComponent by class name: the type is looked up in the loaded assemblies.
		public Component AddComponent(string className)
		{
			Type t = PlayerLoop.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: the class '" + className + "' could not be found.");
				return null;
			}
			return AddComponent(t);
		}

		internal Component AttachComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			PlayerLoop.Register(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.isDestroyed)
					return (T)(object)c;
			}
			return (T)(object)PlayerLoop.MissingComponent(this, typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.isDestroyed)
					return c;
			}
			return PlayerLoop.MissingComponent(this, type);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (!c.isDestroyed && PlayerLoop.IsTypeNamed(c.GetType(), type))
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectComponents(this, includeInactive, found);
			return found.ToArray();
		}

		static void CollectComponents<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
			{
				if (c is T && !c.isDestroyed)
					found.Add((T)(object)c);
			}
			foreach (Transform child in go.transformComponent.children)
				CollectComponents(child.owner, includeInactive, found);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method (public or not) on every MonoBehaviour of this object, as Unity does.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!IsRunning)
				return;
			bool received = PlayerLoop.DeliverMessage(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
