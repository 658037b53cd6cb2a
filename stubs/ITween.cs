// Stand-in for the iTween plug-in, not the plug-in itself: Move, Scale and Fade tweens stepped by the
// stand-in's frame loop (Engine.RunFrame), with "time", "delay", "easetype" and the "oncomplete"
// callback sent through SendMessage. A fade works on every UI graphic and sprite renderer below the
// target; a From tween sets the given value at once and runs back to the present one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween
{
	public enum EaseType
	{
		linear,
		easeOutQuad,
		easeInOutQuad,
		easeOutCubic,
		easeInQuint,
		easeOutQuint,
		easeOutExpo,
		easeInBack,
		easeOutBack,
		easeOutBounce,
	}

	enum Kind { Move, Scale, Fade }

	internal static List<iTween> s_tweens = new List<iTween>();

	internal GameObject m_target;
	Kind m_kind;
	Hashtable m_args;
	bool m_bChild;
	bool m_bNew = true;
	bool m_bRunning;
	bool m_bLocal;
	float m_fDelay;
	float m_fTime;
	float m_fElapsed;
	EaseType m_easeType;

	bool m_bFixedEnd;               // a From tween runs back to the value it had when made
	Vector3 m_vStart, m_vEnd;
	List<Component> m_lstColored = new List<Component>();
	List<Color> m_lstStart = new List<Color>();
	List<Color> m_lstEnd = new List<Color>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false, false); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true, false); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false, false); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true, false); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false, false); }
	public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, true, false); }

	static void Launch(GameObject target, Hashtable args, Kind kind, bool bFrom, bool bChild)
	{
		// a fade makes one tween per active object below the target; only the target's calls back
		if (kind == Kind.Fade)
		{
			for (int i = 0; i < target.transform.childCount; i++)
			{
				GameObject child = target.transform.GetChild(i).gameObject;
				if (child.activeInHierarchy) Launch(child, args, kind, bFrom, true);
			}
		}

		iTween tw = new iTween();
		tw.m_target = target;
		tw.m_kind = kind;
		tw.m_args = args;
		tw.m_bChild = bChild;
		tw.m_bLocal = args.Contains("islocal") && (bool)args["islocal"];
		tw.m_fDelay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
		tw.m_fTime = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tw.m_easeType = kind == Kind.Fade ? EaseType.linear : EaseType.easeOutExpo;
		if (args.Contains("easetype"))
		{
			object ease = args["easetype"];
			tw.m_easeType = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true);
		}

		if (bFrom)
		{
			tw.m_bFixedEnd = true;
			if (kind == Kind.Fade)
			{
				tw.GatherColored();
				foreach (Component c in tw.m_lstColored)
				{
					tw.m_lstEnd.Add(GetColor(c));
					SetColor(c, tw.Target(GetColor(c)));
				}
			}
			else
			{
				tw.m_vEnd = tw.GetValue();
				tw.SetValue(tw.Target(tw.m_vEnd));
			}
		}
		s_tweens.Add(tw);
	}

	// called by the frame loop after LateUpdate; a tween starts to move the frame after it is made
	internal static void Step(float fDTime)
	{
		foreach (iTween tw in s_tweens.ToArray())
		{
			if (!s_tweens.Contains(tw)) continue;
			if (tw.m_bNew)
			{
				tw.m_bNew = false;
				continue;
			}
			if (!tw.m_target.activeInHierarchy) continue;
			if (!tw.m_bRunning)
			{
				tw.m_fDelay -= fDTime;
				if (tw.m_fDelay > 0) continue;
				tw.Begin();
			}

			tw.m_fElapsed += fDTime;
			float fPercent = tw.m_fTime <= 0 ? 1f : Mathf.Min(1f, tw.m_fElapsed / tw.m_fTime);
			tw.Apply(fPercent >= 1f ? 1f : Ease(tw.m_easeType, fPercent));
			if (fPercent >= 1f)
			{
				s_tweens.Remove(tw);
				if (!tw.m_bChild) tw.Complete();
			}
		}
	}

	void Begin()
	{
		m_bRunning = true;
		// a newer tween of the same kind on the same object replaces a running one
		s_tweens.RemoveAll(other => other != this && other.m_bRunning && other.m_target == m_target && other.m_kind == m_kind);

		if (m_kind == Kind.Fade)
		{
			if (!m_bFixedEnd) GatherColored();
			for (int i = 0; i < m_lstColored.Count; i++)
			{
				Color c = GetColor(m_lstColored[i]);
				m_lstStart.Add(c);
				if (!m_bFixedEnd) m_lstEnd.Add(Target(c));
			}
		}
		else
		{
			m_vStart = GetValue();
			if (!m_bFixedEnd) m_vEnd = Target(m_vStart);
		}
	}

	void Apply(float t)
	{
		if (m_kind == Kind.Fade)
		{
			for (int i = 0; i < m_lstColored.Count; i++)
			{
				Color a = m_lstStart[i], b = m_lstEnd[i];
				SetColor(m_lstColored[i], new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
			}
		}
		else
		{
			SetValue(m_vStart + (m_vEnd - m_vStart) * t);
		}
	}

	void Complete()
	{
		if (!m_args.Contains("oncomplete")) return;
		GameObject target = m_args.Contains("oncompletetarget") ? (GameObject)m_args["oncompletetarget"] : m_target;
		if (target == null) return;
		if (m_args.Contains("oncompleteparams"))
			target.SendMessage((string)m_args["oncomplete"], m_args["oncompleteparams"]);
		else
			target.SendMessage((string)m_args["oncomplete"]);
	}

	// the value the arguments ask for, from a present value
	Vector3 Target(Vector3 v)
	{
		if (m_kind == Kind.Scale && m_args.Contains("scale")) v = (Vector3)m_args["scale"];
		if (m_args.Contains("y")) v.y = Convert.ToSingle(m_args["y"]);
		return v;
	}

	Color Target(Color c)
	{
		if (m_args.Contains("alpha")) c.a = Convert.ToSingle(m_args["alpha"]);
		else if (m_args.Contains("a")) c.a = Convert.ToSingle(m_args["a"]);
		return c;
	}

	Vector3 GetValue()
	{
		Transform tr = m_target.transform;
		if (m_kind == Kind.Scale) return tr.localScale;
		return m_bLocal ? tr.localPosition : tr.position;
	}

	void SetValue(Vector3 v)
	{
		Transform tr = m_target.transform;
		if (m_kind == Kind.Scale) tr.localScale = v;
		else if (m_bLocal) tr.localPosition = v;
		else tr.position = v;
	}

	void GatherColored()
	{
		foreach (Component c in m_target.m_components)
			if (c is Graphic || c is SpriteRenderer) m_lstColored.Add(c);
	}

	static Color GetColor(Component c)
	{
		return c is Graphic ? ((Graphic)c).color : ((SpriteRenderer)c).color;
	}

	static void SetColor(Component c, Color color)
	{
		if (c is Graphic) ((Graphic)c).color = color;
		else ((SpriteRenderer)c).color = color;
	}

	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f;
		float u = 1f - t;
		switch (type)
		{
			case EaseType.easeOutQuad: return 1f - u * u;
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
			case EaseType.easeOutCubic: return 1f - u * u * u;
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: return 1f - u * u * u * u * u;
			case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: return 1f - u * u * ((s + 1f) * u - s);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default: return t;
		}
	}
}
