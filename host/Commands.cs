/*
 * Runs one typed command against the scene and returns the text to print. Controls are looked up
 * on the top form among the active objects on the screen, by name, by a path of names
 * ("GameMenu/Help"), or by NAME#k for the k-th of that name; "(Clone)" is left out of names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
	const float FrameTime = 1f / 30f;

	/// <summary>
	/// Run splits on spaces with empty entries dropped, so "  click   Help " gives the two words
	/// "click" and "Help", and a blank line returns "". Arguments are read by index without a
	/// length check, so a command missing its argument throws from the array access. Every answer
	/// either is empty or ends with a newline.
	/// </summary>
	public string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		switch (words[0])
		{
			case "wait":
				// Seconds become whole frames at 30 per second, matching FrameTime. For example,
				// "wait 0.5" runs 15 frames, while "wait 0.01" rounds 0.3 down to 0 and runs none.
				// A negative time also runs none.
				for (int i = (int)Math.Round(Number(words[1]) * 30); i > 0; i--)
					Engine.RunFrame(FrameTime);
				return "";
			case "click":
				return Click(words[1]);
			case "slide":
				return Slide(words[1], Number(words[2]));
			case "touch":
				return Touch(Number(words[1]), Number(words[2]));
			// The key press is followed by one frame, so whatever reacts to the key gets a frame
			// to do so. Pause and resume run no frame.
			case "back":
				Engine.PressBackKey();
				Engine.RunFrame(FrameTime);
				return "";
			case "pause":
				Engine.SendApplicationPause(true);
				return "";
			case "resume":
				Engine.SendApplicationPause(false);
				return "";
			case "show":
				return Show();
		}
		// A successful command returns "", so Program prints only the echoed line for it.
		return "unknown command: " + words[0] + "\n";
	}

	/// <summary>
	/// Parsing with the invariant culture makes "0.5" read the same on any machine locale. Text
	/// that is not a number throws FormatException.
	/// </summary>
	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static string Click(string path)
	{
		GameObject target;
		string error = Find(path, out target);
		if (error != null)
			return error;
		// A Button is preferred when an object carries both a Button and a Toggle.
		Selectable control = target.GetComponent<Button>() ?? (Selectable)target.GetComponent<Toggle>();
		if (control == null)
			return path + " is not a button or toggle\n";
		if (!control.interactable)
			return path + " is not interactable\n";
		// 이벤트 시스템이 탭을 전하듯: 누름, 뗌, 클릭
		PointerEventData data = new PointerEventData(EventSystem.current);
		// The handlers are those on the target object itself, not on its parents. They all share
		// one PointerEventData and are called down, then up, then click. One frame follows.
		foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
			handler.OnPointerDown(data);
		foreach (IPointerUpHandler handler in target.GetComponents<IPointerUpHandler>())
			handler.OnPointerUp(data);
		foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
			handler.OnPointerClick(data);
		Engine.RunFrame(FrameTime);
		return "";
	}

	/// <summary>
	/// No pointer events are sent here; the value is assigned as given, and then one frame runs.
	/// </summary>
	static string Slide(string path, float fValue)
	{
		GameObject target;
		string error = Find(path, out target);
		if (error != null)
			return error;
		Slider slider = target.GetComponent<Slider>();
		if (slider == null)
			return path + " is not a slider\n";
		if (!slider.interactable)
			return path + " is not interactable\n";
		slider.value = fValue;
		Engine.RunFrame(FrameTime);
		return "";
	}

	/// <summary>
	/// The position is passed as a screen position straight to the game form's down and up
	/// handlers. Touch works only when a GameForm is the top form, and nothing checks what lies
	/// under the point.
	/// </summary>
	static string Touch(float x, float y)
	{
		GameForm form = FormManager.GetInstance().GetTopForm() as GameForm;
		if (form == null)
			return "the game screen is not on top\n";
		PointerEventData data = new PointerEventData(EventSystem.current);
		data.position = new Vector2(x, y);
		form.OnPointerDown(data);
		form.OnPointerUp(data);
		Engine.RunFrame(FrameTime);
		return "";
	}

	// 맨 위 폼에서 이름이나 경로로 찾는다
	static string Find(string path, out GameObject target)
	{
		// target stays null on every error path. A null return means success.
		target = null;
		int nNumber = 0;
		string[] names = path.Split('/');
		// Only the last segment may carry "#k". For example, "GameMenu/Help#2" becomes the names
		// GameMenu and Help with index 2. A missing suffix, "#0" or a negative k leaves the index
		// at 0 or below, which demands a unique match. Text after '#' that is not a number throws
		// FormatException.
		int nSharp = names[names.Length - 1].IndexOf('#');
		if (nSharp >= 0)
		{
			nNumber = int.Parse(names[names.Length - 1].Substring(nSharp + 1));
			names[names.Length - 1] = names[names.Length - 1].Substring(0, nSharp);
		}

		// With a top form present, an active PostMask anywhere under it, the form included,
		// rejects every lookup before any name is matched.
		IBaseForm top = FormManager.GetInstance().GetTopForm();
		if (top == null)
			return "no form yet\n";
		// 폼이 움직이는 동안 PostMask 가 터치를 막는다
		foreach (Transform t in Descendants(((MonoBehaviour)top).transform))
			if (Name(t) == "PostMask" && t.gameObject.activeInHierarchy)
				return Name(((MonoBehaviour)top).transform) + " is blocked by its PostMask while it animates\n";
		// found holds every match, active holds the matches active in the hierarchy, and shown
		// holds the matches that are also inside the screen. The errors below go from the broadest
		// list to the narrowest.
		List<GameObject> found = new List<GameObject>();
		List<GameObject> active = new List<GameObject>();
		List<GameObject> shown = new List<GameObject>();
		foreach (Transform t in Descendants(((MonoBehaviour)top).transform))
		{
			Transform node = t;
			int i = names.Length - 1;
			// Names are compared from the candidate upward, right to left, so the path is a
			// suffix. "GameMenu/Help" matches any Help whose parent is named GameMenu. Ancestors
			// above the first segment are not checked, and the walk may climb above the top form.
			while (i >= 0 && node != null && Name(node) == names[i])
			{
				node = node.parent;
				i--;
			}
			if (i < 0)
			{
				found.Add(t.gameObject);
				if (t.gameObject.activeInHierarchy)
					active.Add(t.gameObject);
				if (Shown(t))
					shown.Add(t.gameObject);
			}
		}

		if (found.Count == 0)
			return "no " + path + " on " + Name(((MonoBehaviour)top).transform) + "\n";
		if (active.Count == 0)
			return path + " is not active\n";
		if (shown.Count == 0)
			return path + " is off the screen\n";
		// k counts shown matches from 1 in Descendants order. For a plain name, this agrees with
		// the #k that show prints, as long as no object of that name sits under the GameBoard.
		if (nNumber > 0)
		{
			if (nNumber > shown.Count)
				return "only " + shown.Count + " " + path.Substring(0, path.IndexOf('#')) + " on the screen\n";
			target = shown[nNumber - 1];
		}
		else if (shown.Count > 1)
			return path + " is not unique (" + shown.Count + " on the screen), use a path or NAME#k\n";
		else
			target = shown[0];
		return null;
	}

	/// <summary>
	/// The walk is depth-first in preorder and includes the root and inactive objects. Each child
	/// is inserted right after its parent, ahead of the parent's later siblings. For example, root
	/// R with children A and B, where A has child C, gives [R] → [R,A,B] → [R,A,C,B].
	/// </summary>
	static List<Transform> Descendants(Transform root)
	{
		List<Transform> list = new List<Transform> { root };
		for (int i = 0; i < list.Count; i++)
			for (int j = 0; j < list[i].childCount; j++)
				list.Insert(i + 1 + j, list[i].GetChild(j));
		return list;
	}

	static string Name(Transform t)
	{
		// Every "(Clone)" in the name is removed, wherever it appears.
		return t.name.Replace("(Clone)", "");
	}

	// 화면을 글로 보여준다
	static string Show()
	{
		// 폼은 쌓인 순서대로 FormManager 의 자식이다
		StringBuilder sb = new StringBuilder("forms:");
		// gameForm ends as the last child of FormManager that carries a GameForm, whether or not
		// that child is on top.
		GameForm gameForm = null;
		Transform manager = FormManager.GetInstance().transform;
		for (int i = 0; i < manager.childCount; i++)
		{
			sb.Append(" " + Name(manager.GetChild(i)));
			if (manager.GetChild(i).GetComponent<GameForm>() != null)
				gameForm = manager.GetChild(i).GetComponent<GameForm>();
		}
		sb.Append("\n");

		IBaseForm top = FormManager.GetInstance().GetTopForm();
		if (top == null)
			return sb.ToString();
		// The first pass keeps the shown objects that are not on the board and counts each name.
		// The second pass numbers the repeated names: two shown Back buttons print as "Back#1" and
		// "Back#2", while a name seen once gets no suffix.
		Dictionary<string, int> counts = new Dictionary<string, int>();
		List<Transform> objects = new List<Transform>();
		foreach (Transform t in Descendants(((MonoBehaviour)top).transform))
		{
			if (!Shown(t) || OnBoard(t))
				continue;
			objects.Add(t);
			counts[Name(t)] = counts.ContainsKey(Name(t)) ? counts[Name(t)] + 1 : 1;
		}
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach (Transform t in objects)
		{
			int nDepth = 0;
			// Depth counts parent steps up to the top form, so children of the form indent by 2
			// spaces and grandchildren by 4.
			for (Transform p = t; p != ((MonoBehaviour)top).transform; p = p.parent)
				nDepth++;
			sb.Append(new string(' ', nDepth * 2) + Name(t));
			if (counts[Name(t)] > 1)
			{
				seen[Name(t)] = seen.ContainsKey(Name(t)) ? seen[Name(t)] + 1 : 1;
				sb.Append("#" + seen[Name(t)]);
			}
			sb.Append(Describe(t.gameObject) + "\n");
		}

		// The board is looked for under that last GameForm, not under the top form, and it is
		// listed only while it is active.
		GameBoard board = gameForm != null ? gameForm.GetComponentInChildren<GameBoard>() : null;
		if (board != null && board.gameObject.activeInHierarchy)
		{
			// 카메라의 ScreenToWorldPoint 를 거꾸로 따라 타일의 화면 위치를 구한다
			Camera camera = GameObject.Find("MainCamera").GetComponent<Camera>();
			// origin is the world point at screen pixel (0,0), and unit is the world size of one
			// pixel on each axis. So if a pixel spans 0.01 world units, a tile at origin + (3.6,
			// 6.4) prints "at 360 640".
			Vector3 origin = camera.ScreenToWorldPoint(Vector3.zero);
			Vector3 unit = camera.ScreenToWorldPoint(Vector3.one) - origin;
			sb.Append("tiles: " + board.m_lstTiles.Count + "\n");
			foreach (MahjongTile tile in board.m_lstTiles)
			{
				SpriteRenderer renderer = tile.GetComponent<SpriteRenderer>();
				Vector3 pos = tile.transform.position - origin;
				Color c = renderer.color;
				sb.Append(string.Format(CultureInfo.InvariantCulture, "  {0} color {1:0.00} {2:0.00} {3:0.00} {4:0.00} at {5:0} {6:0}\n",
					renderer.sprite != null ? renderer.sprite.name : "-", c.r, c.g, c.b, c.a, pos.x / unit.x, pos.y / unit.y));
			}
			// The tile art is reported from the first tile's sprite texture only.
			Sprite art = board.m_lstTiles.Count > 0 ? board.m_lstTiles[0].GetComponent<SpriteRenderer>().sprite : null;
			if (art != null)
				sb.Append("tile art: " + Art(art.texture) + "\n");
		}
		if (gameForm != null)
			ShowGameParts(sb, gameForm);
		sb.Append("sounds:\n");
		// The true argument also takes inactive sources. A source that is playing is reported as
		// playing even if it is also paused.
		foreach (AudioSource source in SoundManager.GetInstance().GetComponentsInChildren<AudioSource>(true))
			sb.Append(string.Format(CultureInfo.InvariantCulture, "  {0} {1} volume {2:0.00}\n", Art(source.clip),
				source.isPlaying ? "playing" : source.isPaused ? "paused" : "stopped", source.volume));
		return sb.ToString();
	}

	// 게임 폼의 게이지와 배경
	static void ShowGameParts(StringBuilder sb, GameForm gameForm)
	{
		// A star counts as lit when its sprite is the very object held in m_starSprite[1]. The
		// sprites are compared by reference, not by name.
		StarGageControl gage = gameForm.GetComponentInChildren<StarGageControl>();
		if (gage != null)
		{
			sb.Append(string.Format(CultureInfo.InvariantCulture, "gauge: fill {0:0.00}, stars lit:", gage.m_sliderScore.fillAmount));
			for (int i = 0; i < gage.m_imgStars.Length; i++)
				if (gage.m_imgStars[i].sprite == gage.m_starSprite[1])
					sb.Append(" " + Name(gage.m_imgStars[i].transform));
			sb.Append("\n");
		}
		BackgroundManager background = gameForm.GetComponentInChildren<BackgroundManager>();
		if (background != null)
		{
			sb.Append("background:");
			// This lists every SpriteRenderer under the background with its name, art and alpha,
			// separated by semicolons.
			foreach (SpriteRenderer renderer in background.GetComponentsInChildren<SpriteRenderer>())
				sb.Append(string.Format(CultureInfo.InvariantCulture, " {0} {1} alpha {2:0.00};", Name(renderer.transform), Art(renderer.sprite), renderer.color.a));
			sb.Append("\n");
		}
	}

	// 경로를 뺀 이름
	static string Art(UnityEngine.Object asset)
	{
		// The name is cut after its last '/'; with no '/', LastIndexOf gives -1 and the whole name
		// is kept. A null asset prints "-".
		return asset == null ? "-" : asset.name.Substring(asset.name.LastIndexOf('/') + 1);
	}

	// 켜져 있고 화면(캔버스, 가운데가 원점) 안에 있는 것
	static bool Shown(Transform t)
	{
		// The world position is compared with half the screen size plus a slack of 1. For example,
		// on a 720-wide screen, |x| may be up to 361.
		Vector3 pos = t.position;
		return t.gameObject.activeInHierarchy && Mathf.Abs(pos.x) <= ScreenInfo.GetInstance().screenHalfWidth + 1
			&& Mathf.Abs(pos.y) <= ScreenInfo.GetInstance().screenHalfHeight + 1;
	}

	static bool OnBoard(Transform t)
	{
		// t itself and each ancestor up to the scene root are checked for a GameBoard.
		for (; t != null; t = t.parent)
			if (t.GetComponent<GameBoard>() != null)
				return true;
		return false;
	}

	static string Describe(GameObject go)
	{
		// If an object has both a Text and a TMP label, both texts are appended. An object with
		// none of these components gives "".
		string text = "";
		Text label = go.GetComponent<Text>();
		TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
		if (label != null)
			text += " \"" + label.text + "\"";
		if (tmp != null)
			text += " \"" + tmp.text + "\"";
		Button button = go.GetComponent<Button>();
		if (button != null)
			text += button.interactable ? " [button]" : " [button, not interactable]";
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null)
			text += (toggle.isOn ? " [on]" : " [off]") + (toggle.interactable ? "" : " [not interactable]");
		Slider slider = go.GetComponent<Slider>();
		if (slider != null)
			text += string.Format(CultureInfo.InvariantCulture, " [slider {0:0.00}]", slider.value);
		return text;
	}
}
