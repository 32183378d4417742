// Stand-in for UnityEngine scene components that only hold state here: Animator, LineRenderer, SpriteRenderer,
// SkinnedMeshRenderer, TextMesh, Light; Physics (nothing collides), Plane, RaycastHit, AnimationCurve; Android JNI (inert off Android).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		internal string m_Name; internal float m_Time;
		public bool IsName(string name) => m_Name == name;
		public float normalizedTime => m_Time;
		/// <summary>
		/// Every state reports a length of 1 and loop false in this stub, unlike Unity, where both
		/// come from the playing clip.
		/// </summary>
		public float length => 1f;
		public bool loop => false;
		/// <summary>
		/// The hash comes from string.GetHashCode rather than Animator.StringToHash, so it will not
		/// match the hashes Unity gives for the same name, and fullPathHash is just the short hash.
		/// </summary>
		public int shortNameHash => (m_Name ?? "").GetHashCode();
		public int fullPathHash => shortNameHash;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		string m_State = "";
		float m_StateStart;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool isInitialized => true;
		public bool keepAnimatorStateOnDisable { get; set; }
		T Get<T>(string n) => m_Params.TryGetValue(n, out var v) && v is T t ? t : default;
		/// <summary>
		/// The trigger is stored as true and stays set until ResetTrigger or Rebind, because this
		/// stub has no transitions that would consume it as Unity's do.
		/// </summary>
		public void SetTrigger(string name) => m_Params[name] = true;
		public void ResetTrigger(string name) => m_Params[name] = false;
		public void SetBool(string name, bool value) => m_Params[name] = value;
		public bool GetBool(string name) => Get<bool>(name);
		public void SetFloat(string name, float value) => m_Params[name] = value;
		/// <summary>
		/// The damped overload ignores dampTime and deltaTime and sets the value at once, unlike
		/// Unity, which moves the parameter toward the target over time.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => m_Params[name] = value;
		public float GetFloat(string name) => Get<float>(name);
		public void SetInteger(string name, int value) => m_Params[name] = value;
		public int GetInteger(string name) => Get<int>(name);
		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; m_StateStart = Time.time - normalizedTime; }
		/// <summary>
		/// Cross-fades jump straight to the target state with no blend, and IsInTransition below
		/// always answers false.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName);
		/// <summary>
		/// normalizedTime here is seconds since Play multiplied by speed, not a fraction of the
		/// clip as in Unity; for example, Play at time 2 with normalizedTime 0.5 and speed 2 gives
		/// 3 at time 3.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State, m_Time = (Time.time - m_StateStart) * speed };
		public bool IsInTransition(int layerIndex) => false;
		public void Rebind() { m_Params.Clear(); m_State = ""; }
		public void Update(float deltaTime) { }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }
		/// <summary>
		/// Blend shape weights always read 0 and writes are discarded in this stub, unlike Unity,
		/// which stores them per shape.
		/// </summary>
		public float GetBlendShapeWeight(int index) => 0f;
		public void SetBlendShapeWeight(int index, float value) { }
	}

	public enum LineAlignment { View, TransformZ }

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
		public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
		public Vector3 GetPosition(int index) => m_Positions[index];
		public void SetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(positions, m_Positions, n); }
		public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public int numCapVertices { get; set; }
		public int numCornerVertices { get; set; }
		public LineAlignment alignment { get; set; }
		public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
	}

	public class ParticleSystemRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public enum TextAlignment { Left, Center, Right }

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public TextAlignment alignment { get; set; }
	}

	public enum LightType { Spot, Directional, Point, Area }
	public enum LightShadows { None, Hard, Soft }

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Directional;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightShadows shadows { get; set; }
		public int shadowCustomResolution { get; set; } = -1;
		public float shadowStrength { get; set; } = 1f;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>
		/// Bounds are a zero-size box at the transform position in this stub, unlike Unity, where
		/// they enclose the collider's shape.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
	public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; public Vector3 center { get; set; } }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		/// <summary>
		/// Every raycast misses and hitInfo is left at default, and the cast and overlap queries
		/// below return empty arrays, because nothing in this stub collides, unlike Unity's
		/// physics.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => new RaycastHit[0];
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => new RaycastHit[0];
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => new RaycastHit[0];
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) => new Collider[0];
	}

	public struct Plane
	{
		Vector3 m_Normal; float m_Distance;
		public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }
		public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
		public Plane(Vector3 a, Vector3 b, Vector3 c) : this(Vector3.Cross(b - a, c - a), a) { }
		public Vector3 normal { get => m_Normal; set => m_Normal = value; }
		public float distance { get => m_Distance; set => m_Distance = value; }
		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
		public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
		public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;
		public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal), ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;
		public AnimationCurve() { m_Keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
		public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
		public int length => m_Keys.Length;
		public Keyframe this[int index] => m_Keys[index];
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		/// <summary>
		/// A key at a time that already has one is added as a duplicate here, unlike Unity, which
		/// adds nothing and returns -1.
		/// </summary>
		public int AddKey(Keyframe key) { var l = m_Keys.ToList(); l.Add(key); m_Keys = l.OrderBy(k => k.time).ToArray(); return Array.IndexOf(m_Keys, key); }
		/// <summary>
		/// preWrapMode and postWrapMode are ignored: times before the first key or after the last
		/// are clamped to that key's value, unlike Unity, which applies the wrap modes.
		/// </summary>
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				var a = m_Keys[i - 1]; var b = m_Keys[i];
				if (time <= b.time)
				{
					float dt = b.time - a.time; if (dt <= 0) return b.value;
					float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
					return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
				}
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
	}

	// Java bridge: there is no JVM in a Windows player; calls do nothing and return defaults.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
		internal string ClassName { get; }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public T Get<T>(string fieldName) => default;
		public void Set<T>(string fieldName, T val) { }
		public T GetStatic<T>(string fieldName) => default;
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
	}
}
