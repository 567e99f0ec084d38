// Stand-in for the Unity engine (UnityEngine): Transform, the hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal Transform()
		{
		}

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		void SetParent(Transform newParent)
		{
			if (ReferenceEquals(newParent, parentTransform))
				return;
			for (Transform t = newParent; (object)t != null; t = t.parentTransform)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Transform.parent: " + name + " cannot become a child of its own child " + newParent.name);
					return;
				}
			}
			bool wasRunning = owner.IsRunning;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if ((object)parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if ((object)newParent != null)
				newParent.children.Add(this);
			position = worldPosition;
			rotation = worldRotation;
			localScale = (object)newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
			bool running = owner.IsRunning;
			if (running && !wasRunning)
				PlayerLoop.Activate(owner);
			else if (wasRunning && !running)
				PlayerLoop.Deactivate(owner);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentTransform != null)
					t = t.parentTransform;
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException
			// in this stub, while Unity throws a UnityException saying the child is out of bounds.
			return children[index];
		}

		// A child by name, or by a path "a/b/c" through the children.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationValue.eulerAngles; }
			set { localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotationValue = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// This stub multiplies the parent's world scale by the local scale axis by axis and
			// ignores any rotation between them, while Unity reads lossyScale from the world
			// matrix, so under a rotated parent with uneven scale the two give different values.
			get { return (object)parentTransform == null ? localScaleValue : Multiply(parentTransform.lossyScale, localScaleValue); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPositionValue + localRotationValue * Multiply(localScaleValue, point);
			return (object)parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (object)parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(localRotationValue) * (p - localPositionValue), localScaleValue);
		}

		// Moves along the object's own axes (Space.Self).
		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}

		// Turns about the object's own axes (Space.Self).
		public void Rotate(Vector3 eulerAngles)
		{
			localRotationValue = localRotationValue * Quaternion.Euler(eulerAngles);
		}

		static Vector3 Multiply(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
