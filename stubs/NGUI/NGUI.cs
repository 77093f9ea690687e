// Stand-in for NGUI (outside code, not served here): the widgets, buttons, toggle, popup list, tweens,
// EventDelegate, NGUITools and Localization members that the scripts call. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UISprite : UIWidget { }

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UIButton : MonoBehaviour
{
	/// <summary>
	/// A plain flag here; in NGUI, setting isEnabled also turns the button's collider on or off and
	/// changes its state colour.
	/// </summary>
	public bool isEnabled = true;
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool state;

	// A change of value runs onChange, with current set to this toggle.
	public bool value
	{
		get { return state; }
		set
		{
			if (state == value)
				return;
			state = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string selection;

	public string value
	{
		get { return selection; }
		set
		{
			if (selection == value)
				return;
			selection = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class EventDelegate
{
	readonly MonoBehaviour target;
	readonly string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
			if (d.target != null)
				d.target.Call(d.methodName);
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseOut }

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;
	float elapsed;

	public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }

	public void PlayForward() { enabled = true; }

	// Restarts the tween on the object, reusing its component; a duration of 0 applies at once.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.delay = 0f;
		comp.elapsed = 0f;
		comp.method = Method.Linear;
		comp.onFinished.Clear();
		comp.enabled = duration > 0f;
		return comp;
	}

	protected T Started<T>() where T : UITweener
	{
		if (duration <= 0f)
			OnUpdate(1f);
		return (T)this;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		float f = Mathf.Clamp01((elapsed - delay) / duration);
		// NGUI's EaseOut follows sin(f·π/2), about 0.71 at f = 0.5, where this quadratic gives
		// 0.75. The tween also plays once only, without NGUI's Loop and PingPong styles.
		if (method == Method.EaseOut) f = 1f - (1f - f) * (1f - f);
		OnUpdate(f);
		if (elapsed - delay >= duration)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this);
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return comp.Started<TweenPosition>();
	}

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenScale : UITweener
{
	public Vector3 from, to;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return comp.Started<TweenScale>();
	}

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from, to;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = go.GetComponent<UIWidget>().alpha;
		comp.to = alpha;
		return comp.Started<TweenAlpha>();
	}

	protected override void OnUpdate(float factor) { GetComponent<UIWidget>().alpha = from + (to - from) * factor; }
}

public class TweenColor : UITweener
{
	public Color from, to;

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = go.GetComponent<UIWidget>().color;
		comp.to = color;
		return comp.Started<TweenColor>();
	}

	protected override void OnUpdate(float factor) { GetComponent<UIWidget>().color = Color.Lerp(from, to, factor); }
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		// NGUI's AddChild also resets the child's local rotation and gives it the parent's layer;
		// this stub has no rotation or layers.
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	// NGUI finds the panel that draws the widget again; nothing is drawn here.
	public static void MarkParentAsChanged(GameObject go) { }
}

// Reads Resources/Localization.txt beside the program: a CSV whose first line is "KEY,<language>...",
// then one key a line. An unknown key comes back as it is.
public static class Localization
{
	static Dictionary<string, string[]> table;
	static string[] languages;

	public static string language { get; set; }

	public static string Get(string key)
	{
		if (table == null)
		{
			table = new Dictionary<string, string[]>();
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt"));
			languages = lines[0].Split(',');
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split(',');
				table[cells[0]] = cells;
			}
		}
		int column = Math.Max(1, Array.IndexOf(languages, language));
		if (!table.TryGetValue(key, out string[] row) || column >= row.Length)
			return key;
		return row[column];
	}
}
