// Stand-in for the Unity engine (UnityEngine), not the engine itself: objects, components, transforms,
// the scene, the frame loop (Engine) and Instantiate. It draws nothing; it keeps state and calls the
// behaviours' Awake/Start/Update/LateUpdate/OnDestroy the way Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // the serialization flags are what Unity's copy goes by

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class Object
	{
		string m_name = "";
		internal bool m_bDestroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		// Unity's null check: a destroyed object equals null.
		public static bool operator ==(Object a, Object b)
		{
			bool bANull = (object)a == null, bBNull = (object)b == null;
			if (bANull && bBNull) return true;
			if (bBNull) return a.m_bDestroyed;
			if (bANull) return b.m_bDestroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Unlike Unity, whose Equals treats a destroyed object as equal to null, this compares
		/// references only. So a destroyed object's Equals(null) is false, even though == null is
		/// true.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Scene.Clone(original); }

		// acts at the end of the frame, after t seconds
		public static void Destroy(Object obj, float t = 0f) { Scene.QueueDestroy(obj, t); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_bActiveSelf = true;
		Transform m_transform;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool bRoot)
		{
			this.name = name;
			// In this stub every new object gets a RectTransform. Unity gives new GameObject(name)
			// a plain Transform.
			m_transform = new RectTransform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (bRoot) Scene.s_roots.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_bDestroyed && m_bActiveSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Unlike Unity, this stub never calls OnEnable or OnDisable, on SetActive or anywhere
		/// else. Activation only runs a pending Awake.
		/// </summary>
		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value) return;
			m_bActiveSelf = value;
			if (activeInHierarchy) Scene.Awaken(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Scene.NewComponent(type, this);
			if (c is ParticleSystem && GetComponent<ParticleSystemRenderer>() == null)
				Scene.NewComponent(typeof(ParticleSystemRenderer), this);
			if (activeInHierarchy) Scene.Awaken(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
				if (c is T t) result.Add(t);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] arr = GetComponentsInChildren<T>(includeInactive);
			return arr.Length > 0 ? arr[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			Gather(this, includeInactive, result);
			return result.ToArray();
		}

		static void Gather<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			result.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.m_transform.m_children)
				Gather(child.m_gameObject, includeInactive, result);
		}

		public void SendMessage(string methodName) { Scene.SendMessage(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Scene.SendMessage(this, methodName, value, true); }

		// finds an active object by name
		public static GameObject Find(string name)
		{
			// This compares plain names only. Unity also reads a name containing '/' as a path
			// through the hierarchy, which this stub does not.
			foreach (GameObject root in Scene.s_roots)
			{
				GameObject found = FindActive(root, name);
				if (found != null) return found;
			}
			return null;
		}

		static GameObject FindActive(GameObject go, string name)
		{
			if (!go.m_bActiveSelf) return null;
			if (go.name == name) return go;
			foreach (Transform child in go.m_transform.m_children)
			{
				GameObject found = FindActive(child.m_gameObject, name);
				if (found != null) return found;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bStarted;
	}

	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Transform parent { get { return m_parent; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }

		// keeps the local values (position, rotation, scale)
		public void SetParent(Transform parent)
		{
			// Unity's one-argument SetParent keeps the world position, rotation and scale. This
			// stub keeps the local values, so the world position changes with the new parent.
			if (m_parent == parent) return;
			Detach();
			m_parent = parent;
			if (parent != null) parent.m_children.Add(this);
			else Scene.s_roots.Add(m_gameObject);
			if (m_gameObject.activeInHierarchy) Scene.Awaken(m_gameObject);
		}

		internal void Detach()
		{
			if (m_parent != null) m_parent.m_children.Remove(this);
			else Scene.s_roots.Remove(m_gameObject);
			m_parent = null;
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint(value); }
		}

		internal virtual void CopyLocalFrom(Transform src)
		{
			m_localPosition = src.m_localPosition;
			m_localRotation = src.m_localRotation;
			m_localScale = src.m_localScale;
		}
	}

	// Every GameObject's transform is one. The rect is sizeDelta, centred on the pivot.
	public sealed class RectTransform : Transform
	{
		Vector2 m_sizeDelta = new Vector2(100, 100);
		Vector2 m_offsetMin, m_offsetMax;

		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		/// <summary>
		/// offsetMin, offsetMax and sizeDelta are stored apart here, with no anchors. In Unity,
		/// setting the offsets changes sizeDelta and the anchored position.
		/// </summary>
		public Vector2 offsetMin { get { return m_offsetMin; } set { m_offsetMin = value; } }
		public Vector2 offsetMax { get { return m_offsetMax; } set { m_offsetMax = value; } }
		public Rect rect { get { return new Rect(-m_sizeDelta.x / 2, -m_sizeDelta.y / 2, m_sizeDelta.x, m_sizeDelta.y); } }

		internal override void CopyLocalFrom(Transform src)
		{
			base.CopyLocalFrom(src);
			RectTransform rt = (RectTransform)src;
			m_sizeDelta = rt.m_sizeDelta;
			m_offsetMin = rt.m_offsetMin;
			m_offsetMax = rt.m_offsetMax;
		}
	}

	// The frame loop, for the host and the tests.
	public static class Engine
	{
		static bool s_bBackKeyPending;

		// one frame: pending Starts, Update, LateUpdate, iTween steps, destroys
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.s_bEscapeDown = s_bBackKeyPending;
			s_bBackKeyPending = false;

			List<MonoBehaviour> lst = Scene.ActiveBehaviours();
			foreach (MonoBehaviour b in lst)
			{
				if (b.m_bAwoken && !b.m_bStarted && IsRunning(b))
				{
					b.m_bStarted = true;
					Scene.Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in lst)
				if (b.m_bStarted && IsRunning(b)) Scene.Call(b, "Update");
			foreach (MonoBehaviour b in lst)
				if (b.m_bStarted && IsRunning(b)) Scene.Call(b, "LateUpdate");

			iTween.Step(deltaTime);
			Scene.RunDestroys();
			Input.s_bEscapeDown = false;
		}

		static bool IsRunning(MonoBehaviour b)
		{
			return !b.m_bDestroyed && b.m_gameObject.activeInHierarchy;
		}

		// OnApplicationPause(bool) to every behaviour of active objects
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Scene.ActiveBehaviours())
				if (!b.m_bDestroyed) Scene.Call(b, "OnApplicationPause", paused);
		}

		// Input.GetKeyDown(KeyCode.Escape) is true during the next RunFrame only
		public static void PressBackKey() { s_bBackKeyPending = true; }

		// drops every object of the scene, clears timers, tweens and frame state
		public static void Reset()
		{
			foreach (GameObject root in Scene.s_roots) Scene.MarkDestroyed(root);
			Scene.s_roots.Clear();
			Scene.s_destroys.Clear();
			iTween.s_tweens.Clear();
			Time.deltaTime = 0;
			Time.time = 0;
			Input.s_bEscapeDown = false;
			Input.multiTouchEnabled = true;
			s_bBackKeyPending = false;
		}

		// active and inactive root objects
		public static IEnumerable<GameObject> RootObjects { get { return Scene.s_roots.ToArray(); } }
	}

	internal static class Scene
	{
		internal static List<GameObject> s_roots = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

		internal static Component NewComponent(Type type, GameObject go)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = go;
			go.m_components.Add(c);
			return c;
		}

		// behaviours of objects active in the hierarchy, in scene order
		internal static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> lst = new List<MonoBehaviour>();
			foreach (GameObject root in s_roots.ToArray()) CollectActive(root, lst);
			return lst;
		}

		static void CollectActive(GameObject go, List<MonoBehaviour> lst)
		{
			if (!go.m_bActiveSelf) return;
			foreach (Component c in go.m_components)
				if (c is MonoBehaviour b) lst.Add(b);
			foreach (Transform child in go.transform.m_children)
				CollectActive(child.m_gameObject, lst);
		}

		// Awake, once, for every behaviour below go that is active in the hierarchy
		internal static void Awaken(GameObject go)
		{
			List<MonoBehaviour> lst = new List<MonoBehaviour>();
			CollectActive(go, lst);
			foreach (MonoBehaviour b in lst)
			{
				if (b.m_bAwoken || b.m_bDestroyed || !b.m_gameObject.activeInHierarchy) continue;
				b.m_bAwoken = true;
				Call(b, "Awake");
			}
		}

		static MethodInfo FindMethod(Type type, string name, int nParams, Type argType)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name) continue;
					ParameterInfo[] ps = mi.GetParameters();
					if (ps.Length == nParams && (nParams == 0 || argType == null || ps[0].ParameterType.IsAssignableFrom(argType)))
						return mi;
				}
			}
			return null;
		}

		internal static void Call(MonoBehaviour b, string name, params object[] args)
		{
			string key = b.GetType().FullName + ":" + name;
			MethodInfo mi;
			if (!s_methods.TryGetValue(key, out mi))
			{
				mi = FindMethod(b.GetType(), name, args.Length, null);
				s_methods[key] = mi;
			}
			// With DoNotWrapExceptions, an exception thrown in a callback leaves RunFrame and
			// stops the rest of that frame. Unity logs the exception and goes on with the other
			// behaviours.
			if (mi != null) mi.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// calls obj.name(value), or obj.name() when there is no such method or no value; false if neither exists
		internal static bool Invoke(object obj, string name, object value, bool bHasValue)
		{
			MethodInfo mi = bHasValue ? FindMethod(obj.GetType(), name, 1, value == null ? null : value.GetType()) : null;
			if (mi != null)
			{
				mi.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, new object[] { value }, null);
				return true;
			}
			mi = FindMethod(obj.GetType(), name, 0, null);
			if (mi == null) return false;
			mi.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, null, null);
			return true;
		}

		// calls the method on each behaviour of the object, with no parameter or with the value
		internal static void SendMessage(GameObject go, string name, object value, bool bHasValue)
		{
			bool bReceived = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && Invoke(c, name, value, bHasValue)) bReceived = true;
			if (!bReceived)
				Console.Error.WriteLine("SendMessage " + name + " has no receiver on " + go.name);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void RunDestroys()
		{
			bool bAny = true;
			while (bAny)
			{
				bAny = false;
				foreach (KeyValuePair<Object, float> pair in s_destroys.ToArray())
				{
					if (pair.Value > Time.time) continue;
					s_destroys.Remove(pair);
					DestroyNow(pair.Key);
					bAny = true;
				}
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_bDestroyed) return;
			if (obj is GameObject go)
			{
				go.transform.Detach();
				CallOnDestroy(go);
				MarkDestroyed(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				c.m_gameObject.m_components.Remove(c);
				if (c is MonoBehaviour b && b.m_bAwoken) Call(b, "OnDestroy");
				c.m_bDestroyed = true;
			}
			else if (!(obj is Component))
				obj.m_bDestroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour b && b.m_bAwoken && !b.m_bDestroyed) Call(b, "OnDestroy");
			foreach (Transform child in go.transform.m_children.ToArray())
				CallOnDestroy(child.m_gameObject);
		}

		internal static void MarkDestroyed(GameObject go)
		{
			go.m_bDestroyed = true;
			foreach (Component c in go.m_components) c.m_bDestroyed = true;
			foreach (Transform child in go.transform.m_children) MarkDestroyed(child.m_gameObject);
			iTween.s_tweens.RemoveAll(tw => tw.m_target.m_bDestroyed);
		}

		//
		// Instantiate: copies the hierarchy, then each component's public (or [SerializeField]) fields
		// that are not [NonSerialized]; references into the copied hierarchy point to their copies.
		//
		internal static Object Clone(Object original)
		{
			GameObject root = original is Component oc ? oc.gameObject : (GameObject)original;

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> lstSource = new List<Component>();
			GameObject copy = CloneTree(root, null, map, lstSource);
			copy.name = root.name + "(Clone)";
			s_roots.Add(copy);

			foreach (Component src in lstSource)
				CopyFields(src, map[src], map);

			if (copy.activeInHierarchy) Awaken(copy);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> lstSource)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.m_bActiveSelf = src.m_bActiveSelf;
			dst.transform.CopyLocalFrom(src.transform);
			dst.transform.m_parent = parent;
			if (parent != null) parent.m_children.Add(dst.transform);
			map[src] = dst;
			map[src.transform] = dst.transform;

			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				map[c] = NewComponent(c.GetType(), dst);
				lstSource.Add(c);
			}
			foreach (Transform child in src.transform.m_children)
				CloneTree(child.m_gameObject, dst.transform, map, lstSource);
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((fi.Attributes & FieldAttributes.NotSerialized) != 0 || fi.IsInitOnly) continue;
					if (!fi.IsPublic && !fi.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(fi.FieldType)) continue;
					fi.SetValue(dst, CopyValue(fi.GetValue(src), map));
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Unlike Unity, which does not serialize nested arrays or lists, this stub copies
			// jagged arrays and lists of lists element by element.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (t.IsValueType || v is string) return v;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (v is IList lst)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in lst) copy.Add(CopyValue(e, map));
				return copy;
			}
			object obj = Activator.CreateInstance(t, true);
			CopyFields(v, obj, map);
			return obj;
		}
	}
}
