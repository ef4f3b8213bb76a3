// Stand-in for the Unity engine (UnityEngine.dll), not Unity itself: the objects of a scene made in code, their
// components and transforms. Only the members that the game's scripts and the example call. The frame loop is Engine.cs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		// As in Unity, a destroyed object equals null and converts to false.
		public static implicit operator bool(Object obj) { return !IsNull(obj); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : (object)a == (object)b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return base.Equals(other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		static bool IsNull(Object obj) { return (object)obj == null || obj.m_bDestroyed; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Unity also accepts a component and returns the copy's matching component; this stub
			// casts to GameObject, so a component here throws InvalidCastException.
			return Engine.Copy((GameObject)original, position, rotation);
		}

		public static Object[] FindObjectsOfType(System.Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject o in Engine.Active())
				found.AddRange(o.m_components.FindAll(c => type.IsInstanceOfType(c)));
			return found.ToArray();
		}

		/// <summary>
		/// Unity delays destruction to the end of the frame and calls OnDestroy; here the object
		/// and its children drop out at once with no such message, and a component argument fails
		/// the cast.
		/// </summary>
		public static void Destroy(Object obj) { Engine.Destroy((GameObject)obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool m_bStarted;

		public void StartCoroutine(string methodName) { StartCoroutine(methodName, null); }
		public void StartCoroutine(string methodName, object value) { Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName, value)); }
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invoke(this, methodName, time, repeatRate); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_bActive = true;
		Transform m_transform;

		public string tag = "Untagged";

		// A new object is in the scene; Engine.MakePrefab takes a prefab out of it.
		public GameObject(string name)
		{
			this.name = name;
			m_transform = (Transform)Add(new Transform());
			Engine.s_objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy { get { return m_bActive && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Unity also sends OnEnable or OnDisable to the object's behaviours; this stub only sets
		/// the flag.
		/// </summary>
		public void SetActive(bool value) { m_bActive = value; }

		internal Component Add(Component component)
		{
			component.m_gameObject = this;
			m_components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = (T)Add(new T());
			Engine.Awake(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in m_components)
				if (component is T)
					return (T)component;
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) where T : Component
		{
			T component = GetComponent<T>();
			if ((object)component != null)
				found.Add(component);
			foreach (Transform child in m_transform.m_children)
				child.gameObject.Collect(found);
		}

		// Calls the method on every behaviour of the object, private ones too.
		public void SendMessage(string methodName, object value)
		{
			// Unity reports an error when no behaviour has the method; this stub skips it
			// silently.
			foreach (Component component in m_components.ToArray())
				if (component is MonoBehaviour)
					Engine.Call(component, methodName, value);
		}

		public static GameObject Find(string name) { return Engine.Active().Find(o => o.name == name); }
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Active().Find(o => o.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Active().FindAll(o => o.tag == tag).ToArray(); }
	}

	// A child's world position follows its parent's position and scale.
	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
			set
			{
				if (m_parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 offset = value - m_parent.position, scale = m_parent.lossyScale;
				localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
			}
		}

		// As in Unity, the child keeps its world position.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 worldPosition = position;
				if (m_parent != null)
					m_parent.m_children.Remove(this);
				m_parent = value;
				if (value != null)
					value.m_children.Add(this);
				position = worldPosition;
			}
		}
	}
}
