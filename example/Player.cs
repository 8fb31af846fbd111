// The start: the host's part that a Unity player would play (not Unity). It builds the Home scene,
// runs frames, and turns one typed command a line into taps on controls, touches and keys.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
	// A finger moves 20 px a frame, so a short drag is a flick and a long one a slow swipe.
	const float FingerSpeed = 20;
	readonly Action<string> print;

	public static void Main(string[] args)
	{
		var player = args.Length == 2 ? new Player(int.Parse(args[0]), int.Parse(args[1]), Console.WriteLine) : new Player(1920, 1080, Console.WriteLine);
		string line;
		while (!player.Quit && (line = Console.ReadLine()) != null)
			player.Run(line);
	}

	public Player(int width, int height, Action<string> print)
	{
		this.print = print;
		Engine.Reset(width, height);
		Engine.Print = print;
		Engine.Scenes["Home"] = Scenes.Home;
		Engine.Scenes["3DSkullAtlas"] = Scenes.Atlas;
		Engine.Load("Home");
		Frame();
	}

	public bool Quit => Engine.QuitRequested;

	public void Run(string line)
	{
		var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (a.FirstOrDefault())
			{
				case null: break;
				case "press" when a.Length == 2: Press(a[1], null); break;
				case "slide" when a.Length == 3: Press(a[1], N(a[2])); break;
				case "tap" when a.Length == 3: Gesture(new[] { P(a[1], a[2]) }, new[] { P(a[1], a[2]) }); break;
				case "drag" when a.Length == 5: Gesture(new[] { P(a[1], a[2]) }, new[] { P(a[3], a[4]) }); break;
				case "pinch" when a.Length == 5:
					Vector2 centre = P(a[1], a[2]), from = new Vector2(N(a[3]) / 2, 0), to = new Vector2(N(a[4]) / 2, 0);
					Gesture(new[] { centre - from, centre + from }, new[] { centre - to, centre + to });
					break;
				case "pan" when a.Length == 5:
					Vector2 middle = P(a[1], a[2]), by = P(a[3], a[4]), half = new Vector2(50, 0);
					Gesture(new[] { middle - half, middle + half }, new[] { middle - half + by, middle + half + by });
					break;
				case "key" when a.Length == 2 && a[1] == "Escape":
					Input.keyDown = KeyCode.Escape;
					Frame();
					break;
				case "pageerror" when a.Length == 1:
					var view = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<UniWebView>()).FirstOrDefault(v => v);
					if (view == null) { print("error: no web view in the scene"); break; }
					Catch(view, "page error", () => view.ReceivePageError(-1, "The page could not be loaded."));
					Frame();
					break;
				case "wait" when a.Length == 2:
					for (int i = (int)Math.Round(N(a[1]) / Time.deltaTime); i > 0; i--) Frame();
					break;
				case "show" when a.Length == 2: Show(a[1]); break;
				default: print("error: unknown command: " + line.Trim()); break;
			}
		}
		catch (FormatException) { print("error: not a number in: " + line.Trim()); }
	}

	internal static float N(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static Vector2 P(string x, string y) => new Vector2(N(x), N(y));

	// Runs a frame, then one more after a scene load so that the new scene starts; key presses and
	// mouse downs and ups last one frame.
	static void Frame()
	{
		bool loaded = Engine.Frame();
		Input.keyDown = KeyCode.None;
		Input.mouseDown = Input.mouseUp = false;
		while (loaded) loaded = Engine.Frame();
	}

	static void Catch(UnityEngine.Object source, string what, Action action)
	{
		try { action(); }
		catch (Exception e) { Engine.Report(source, what, e); }
	}

	// A tap on a control (value == null) or a drag of a slider to a value: over the UI, selecting it.
	void Press(string name, float? value)
	{
		var control = GameObject.Find(name)?.GetComponent<Selectable>();
		if (value == null ? control is not (Button or Toggle) : control is not Slider)
		{
			print($"error: no active {(value == null ? "button or toggle" : "slider")} named {name}");
			return;
		}
		if (!control.interactable)
		{
			print($"error: {name} is not interactable");
			return;
		}
		EventSystem.current.pointerOverUI = true;
		EventSystem.current.currentSelectedGameObject = control.gameObject;
		Catch(control, "click", () =>
		{
			if (control is Button button) button.onClick.Invoke();
			else if (control is Toggle toggle) toggle.isOn = !toggle.isOn;
			else ((Slider)control).value = value.Value;
		});
		Frame();
		EventSystem.current.pointerOverUI = false;
	}

	// Fingers go down, move at finger speed from start to end, and lift; the mouse follows the first.
	static void Gesture(Vector2[] start, Vector2[] end)
	{
		EventSystem.current.currentSelectedGameObject = null;
		float distance = start.Select((p, i) => (end[i] - p).magnitude).Max();
		int steps = distance == 0 ? 0 : Math.Max(2, (int)Math.Ceiling(distance / FingerSpeed));
		var at = start;
		Touches(at, at, TouchPhase.Began);
		Input.mouseDown = Input.mouseHeld = true;
		Frame();
		for (int k = 1; k <= steps; k++)
		{
			var next = start.Select((p, i) => p + (end[i] - p) * ((float)k / steps)).ToArray();
			Touches(next, at, TouchPhase.Moved);
			Frame();
			at = next;
		}
		Touches(at, at, TouchPhase.Ended);
		Input.mouseHeld = false;
		Input.mouseUp = true;
		Frame();
		Input.Clear();
		EventSystem.current.pointerOverUI = false;
	}

	static void Touches(Vector2[] now, Vector2[] before, TouchPhase phase)
	{
		Input.touches = now.Select((p, i) => new Touch { position = p, deltaPosition = p - before[i], phase = phase }).ToArray();
		Input.mousePosition = now[0];
		EventSystem.current.pointerOverUI = Engine.Objects.Any(o => o.activeInHierarchy && o.GetComponent<Image>() && Covers((RectTransform)o.transform, now[0]));
	}

	// As the engine's event system reports it: the point lies on the control's rect, centred on its
	// position (every Image of these scenes is on the canvas).
	static bool Covers(RectTransform t, Vector2 point)
	{
		Vector2 size = Vector2.Scale(t.sizeDelta, t.lossyScale);
		return new Rect(t.position.x - size.x / 2, t.position.y - size.y / 2, size.x, size.y).Contains(point);
	}

	void Show(string name)
	{
		var go = Engine.Objects.FirstOrDefault(o => o.name == name);
		if (go == null) { print("error: no object named " + name); return; }
		var t = go.transform;
		var state = go.activeSelf ? (go.activeInHierarchy ? "active" : "active (parent inactive)") : "inactive";
		var parts = new[] { $"{name} {state} pos={t.position} scale={t.localScale}" }
			.Concat(go.GetComponents<Component>().Select(Describe).Where(s => s != null))
			.Append("children: " + string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name)));
		print(string.Join(" | ", parts));
	}

	static string Describe(Component c) => c switch
	{
		RectTransform r => $"anchored={r.anchoredPosition} size={r.sizeDelta} anchors={r.anchorMin}-{r.anchorMax}",
		Transform => null,
		Text x => $"Text \"{x.text.Replace("\n", "\\n")}\"",
		Toggle x => $"Toggle {(x.isOn ? "on" : "off")}{(x.interactable ? "" : " not interactable")}",
		Slider x => $"Slider {x.value:0.##}{(x.interactable ? "" : " not interactable")}",
		Button x => x.interactable ? "Button" : "Button not interactable",
		Scrollbar x => $"Scrollbar {x.value:0.##}",
		Image x => $"Image {x.color}",
		Camera x => $"Camera rect={x.rect} fov={x.fieldOfView:0.##} near={x.nearClipPlane:0.##}",
		Renderer x => $"{x.GetType().Name} {(x.enabled ? "enabled" : "disabled")} material={x.sharedMaterial?.name}" +
			$" _AreaAmount={x.sharedMaterial?.GetFloat("_AreaAmount"):0.##} _MainPower={x.sharedMaterial?.GetFloat("_MainPower"):0.##}",
		MeshFilter x => $"MeshFilter mesh={x.mesh?.name ?? "none"}",
		Collider x => $"{x.GetType().Name} {(x.enabled ? "enabled" : "disabled")}",
		Animation x => $"Animation Explode time={x["Explode"].time:0.##}",
		UniWebView x => $"UniWebView {(x.Shown ? "shown" : "hidden")}",
		_ => c.GetType().Name,
	};
}
