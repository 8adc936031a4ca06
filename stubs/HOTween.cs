// Replacement for the HOTween tween library, written from the game's calls: To/From tweens of fields
// and properties by name, sequences, and control by id or target, run on the engine's game time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Core.Easing
{
	/// <summary>One plain ease-out curve stands for every named ease but Linear.</summary>
	public static class Curve
	{
		public static float Evaluate(EaseType ease, float t)
		{
			return ease == EaseType.Linear ? t : 1 - (1 - t) * (1 - t);
		}
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		internal EaseType? ease;
		internal abstract object End(object start);
		internal virtual object Value(object start, object end, float f) { return HOTween.Lerp(start, end, f); }
	}
}

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3X : ABSTweenPlugin
	{
		readonly float x;
		public PlugVector3X(float endValue, EaseType easeType) { x = endValue; ease = easeType; }
		internal override object End(object start) { Vector3 v = (Vector3)start; v.x = x; return v; }
	}

	public class PlugVector3Y : ABSTweenPlugin
	{
		readonly float y;
		public PlugVector3Y(float endValue, EaseType easeType) { y = endValue; ease = easeType; }
		internal override object End(object start) { Vector3 v = (Vector3)start; v.y = y; return v; }
	}

	/// <summary>Moves along the points in turn, ending on the last one.</summary>
	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] points;
		/// <summary>
		/// pathType is ignored, so a Curved path still runs along straight segments between the
		/// points, unlike HOTween, which draws a curve through them for PathType.Curved.
		/// </summary>
		public PlugVector3Path(Vector3[] path, bool isRelative, PathType pathType) { points = path; }
		internal override object End(object start) { return points[points.Length - 1]; }
		internal override object Value(object start, object end, float f)
		{
			float pos = f * (points.Length - 1);
			int i = Math.Min((int)pos, points.Length - 2);
			return HOTween.Lerp(points[i], points[i + 1], pos - i);
		}
	}
}

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutSine, EaseInOutQuad, EaseOutCubic, EaseInOutCubic, EaseOutElastic, EaseOutBack }
	public enum LoopType { Restart, Yoyo }
	public enum PathType { Linear, Curved }

	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.EaseOutSine;
		internal float delay;
		internal string id;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onComplete, onUpdate;

		public TweenParms Prop(string name, object endValue) { props.Add(new KeyValuePair<string, object>(name, endValue)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		/// <summary>
		/// The amplitude and period are dropped in this stub, while HOTween uses them to shape the
		/// elastic and back eases.
		/// </summary>
		public TweenParms Ease(EaseType easeType, float amplitude, float period) { ease = easeType; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
		public TweenParms Id(string tweenId) { id = tweenId; return this; }
		/// <summary>
		/// Any count below one becomes a single run in this stub, while HOTween takes -1 to mean
		/// looping forever.
		/// </summary>
		public TweenParms Loops(int count, LoopType type = LoopType.Restart) { loops = Math.Max(1, count); loopType = type; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback callback) { onUpdate = callback; return this; }
	}

	public class SequenceParms
	{
		internal string id;
		internal TweenDelegate.TweenCallback onComplete;
		public SequenceParms Id(string sequenceId) { id = sequenceId; return this; }
		public SequenceParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return this; }
	}

	public abstract class ABSTweenComponent
	{
		internal string id;
		internal object target;
		internal bool paused, killed, completed;
		float elapsed;
		internal abstract float Duration { get; }
		/// <summary>Puts the tween at local time t, firing updates and callbacks on the way.</summary>
		internal abstract void Goto(float t);

		public void Play() { paused = false; }
		public void Pause() { paused = true; }

		internal void Advance(float dt)
		{
			if (paused || killed || completed) return;
			elapsed += dt;
			Goto(elapsed);
		}

		internal void Complete()
		{
			if (!completed && !killed) Goto(float.MaxValue);
		}
	}

	public class Tweener : ABSTweenComponent
	{
		class Prop
		{
			internal MemberInfo member;
			internal object start, end, value;
			internal ABSTweenPlugin plugin;
		}

		readonly List<Prop> props = new List<Prop>();
		readonly TweenParms parms;
		readonly float duration;
		bool started;

		internal Tweener(object target, float duration, TweenParms p, bool from)
		{
			this.target = target;
			this.duration = duration;
			parms = p;
			id = p.id;
			foreach (KeyValuePair<string, object> kv in p.props)
			{
				Prop prop = new Prop { value = kv.Value, plugin = kv.Value as ABSTweenPlugin };
				Type t = target.GetType();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				prop.member = (MemberInfo)t.GetProperty(kv.Key, flags) ?? t.GetField(kv.Key, flags);
				props.Add(prop);
				if (from)
				{
					prop.end = Get(prop);
					prop.start = kv.Value;
					Set(prop, prop.start);
				}
			}
			if (from) started = true;
		}

		internal override float Duration { get { return parms.delay + duration * parms.loops; } }

		object Get(Prop p)
		{
			PropertyInfo pi = p.member as PropertyInfo;
			return pi != null ? pi.GetValue(target) : ((FieldInfo)p.member).GetValue(target);
		}

		void Set(Prop p, object v)
		{
			PropertyInfo pi = p.member as PropertyInfo;
			if (pi != null) pi.SetValue(target, v); else ((FieldInfo)p.member).SetValue(target, v);
		}

		internal override void Goto(float t)
		{
			if (t < parms.delay) return;
			if (!started)
			{
				started = true;
				foreach (Prop p in props)
				{
					p.start = Get(p);
					p.end = p.plugin != null ? p.plugin.End(p.start) : p.value;
				}
			}
			float run = t - parms.delay;
			bool end = run >= duration * parms.loops;
			int loop = end ? parms.loops - 1 : (duration > 0 ? (int)(run / duration) : 0);
			float f = end || duration <= 0 ? 1 : (run - loop * duration) / duration;
			if (parms.loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
			foreach (Prop p in props)
			{
				float e = Curve.Evaluate(p.plugin != null && p.plugin.ease.HasValue ? p.plugin.ease.Value : parms.ease, f);
				Set(p, p.plugin != null ? p.plugin.Value(p.start, p.end, e) : HOTween.Lerp(p.start, p.end, e));
			}
			if (parms.onUpdate != null) parms.onUpdate();
			if (end)
			{
				completed = true;
				if (parms.onComplete != null) parms.onComplete();
			}
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();
		readonly List<KeyValuePair<float, TweenDelegate.TweenCallback>> callbacks = new List<KeyValuePair<float, TweenDelegate.TweenCallback>>();
		readonly TweenDelegate.TweenCallback onComplete;
		int fired;
		float cursor;

		public Sequence() : this(new SequenceParms()) { }

		public Sequence(SequenceParms p)
		{
			id = p.id;
			onComplete = p.onComplete;
			paused = true;
			HOTween.Add(this);
		}

		internal override float Duration { get { return cursor; } }

		public void Append(ABSTweenComponent c) { Insert(cursor, c); }
		public void AppendInterval(float seconds) { cursor += seconds; }
		public void AppendCallback(TweenDelegate.TweenCallback callback) { callbacks.Add(new KeyValuePair<float, TweenDelegate.TweenCallback>(cursor, callback)); }

		public void Insert(float time, ABSTweenComponent c)
		{
			HOTween.Remove(c);
			items.Add(new KeyValuePair<float, ABSTweenComponent>(time, c));
			cursor = Math.Max(cursor, time + c.Duration);
		}

		internal override void Goto(float t)
		{
			while (fired < callbacks.Count && callbacks[fired].Key <= t) callbacks[fired++].Value();
			foreach (KeyValuePair<float, ABSTweenComponent> item in items.ToList())
				if (t >= item.Key && !item.Value.completed && !item.Value.killed) item.Value.Goto(t - item.Key);
			if (t >= cursor)
			{
				completed = true;
				if (onComplete != null) onComplete();
			}
		}
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

		static HOTween()
		{
			Engine.OnFrame += Update;
			Engine.OnReset += tweens.Clear;
		}

		internal static void Add(ABSTweenComponent c) { tweens.Add(c); }
		internal static void Remove(ABSTweenComponent c) { tweens.Remove(c); }

		static void Update(float dt)
		{
			foreach (ABSTweenComponent c in tweens.ToList())
			{
				c.Advance(dt);
				if (c.completed || c.killed) tweens.Remove(c);
			}
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener t = new Tweener(target, duration, parms, false);
			Add(t);
			return t;
		}

		public static Tweener To(object target, float duration, string propName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}

		public static Tweener From(object target, float duration, TweenParms parms)
		{
			Tweener t = new Tweener(target, duration, parms, true);
			Add(t);
			return t;
		}

		static List<ABSTweenComponent> WithId(string id) { return tweens.Where(t => t.id == id).ToList(); }

		public static void Complete(string id)
		{
			foreach (ABSTweenComponent t in WithId(id)) { t.Complete(); tweens.Remove(t); }
		}

		public static void Complete(object target)
		{
			foreach (ABSTweenComponent t in tweens.Where(t => t.target != null && t.target.Equals(target)).ToList()) { t.Complete(); tweens.Remove(t); }
		}

		public static void Kill(string id)
		{
			foreach (ABSTweenComponent t in WithId(id)) { t.killed = true; tweens.Remove(t); }
		}

		public static void Play(string id) { foreach (ABSTweenComponent t in WithId(id)) t.Play(); }
		public static void Pause(string id) { foreach (ABSTweenComponent t in WithId(id)) t.Pause(); }

		/// <summary>
		/// Only float, int, Vector2, Color and Vector3 are blended here; HOTween also tweens types
		/// such as Quaternion, Rect and string, which in this stub reach the Vector3 cast and
		/// throw.
		/// </summary>
		internal static object Lerp(object a, object b, float f)
		{
			if (a is float) return (float)a + ((float)b - (float)a) * f;
			if (a is int) return (int)Math.Round((int)a + ((int)b - (int)a) * f);
			if (a is Vector2)
			{
				Vector2 u = (Vector2)a, v = (Vector2)b;
				return new Vector2(u.x + (v.x - u.x) * f, u.y + (v.y - u.y) * f);
			}
			if (a is Color)
			{
				Color c = (Color)a, d = (Color)b;
				return new Color(c.r + (d.r - c.r) * f, c.g + (d.g - c.g) * f, c.b + (d.b - c.b) * f, c.a + (d.a - c.a) * f);
			}
			Vector3 x = (Vector3)a, y = (Vector3)b;
			return x + (y - x) * f;
		}
	}
}
