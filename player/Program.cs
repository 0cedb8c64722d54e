// The player: does Unity's player's part for the app's scripts. It builds the scene, runs its first
// frame, then about 60 frames a second, and applies one typed command a line between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Quatelix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		// Arguments are read in pairs, so a lone final argument is ignored; any flag other than
		// --media or --data prints the usage and ends with exit code 2.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--media") Config.instance.filePath = args[i + 1];
			else if (args[i] == "--data") Application.persistentDataPath = Path.GetFullPath(args[i + 1]);
			else
			{
				Console.Error.WriteLine("usage: Player --media URL --data DIR");
				return 2;
			}
		}
		// Without --data the folder is ./data made absolute; it is created before anything runs
		// because PlayerPrefs writes its file straight into it.
		Directory.CreateDirectory(Application.persistentDataPath ?? (Application.persistentDataPath = Path.GetFullPath("data")));
		// The scene is built before the first frame so that every Start finds the objects it looks
		// up; Register follows that frame, so handlers added in those Start calls are already
		// attached when it reports.
		Scene.Build();
		Engine.Frame();
		Pushwoosh.Instance.Register();

		var lines = new BlockingCollection<string>();
		// Standard input is read on a background thread so that a blocking ReadLine never holds up
		// frames; CompleteAdding at end of input lets the loop below exit once the queue is empty.
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		IEnumerator<object> command = null;
		while (true)
		{
			var frameStart = DateTime.UtcNow;
			// The current command is stepped until it yields for a frame; when it ends, the next
			// waiting line starts at once. So several commands that never yield, say two "type"
			// lines, run within one frame, and a "click" behind them runs up to its first yield
			// before the frame.
			while (command == null || !Step(command))
			{
				string line;
				command = null;
				if (!lines.TryTake(out line))
				{
					// Exit happens only when input has closed, no line is left and no command is
					// running.
					if (lines.IsCompleted) return 0;
					break;
				}
				if (line.Trim() == "quit") return 0;
				// Run is lazy: none of its code runs until Step calls MoveNext, which is why
				// errors in a command, a bad number included, are caught and printed by Step.
				command = Run(line.Trim()).GetEnumerator();
			}
			Engine.Frame();
			// Frames are paced to about 16 ms. A frame that took 5 ms sleeps 11; one that took 20
			// ms gives a negative rest and does not sleep.
			int rest = 16 - (int)(DateTime.UtcNow - frameStart).TotalMilliseconds;
			if (rest > 0) Thread.Sleep(rest);
		}
	}

	/// <summary>Runs a command up to its next frame; false when it is done. Errors are printed, as Unity logs them.</summary>
	private static bool Step(IEnumerator<object> command)
	{
		try
		{
			return command.MoveNext();
		}
		catch (Exception e)
		{
			// The failed command is dropped, and the loop in Main takes the next line in the same
			// pass.
			Console.WriteLine(e);
			return false;
		}
	}

	/// <summary>Each yield lets one frame run.</summary>
	private static IEnumerable<object> Run(string line)
	{
		// At most three words are kept, and the third keeps its inner spaces, so "type A/B 12 3"
		// sets the text "12 3".
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) yield break;
		string path = words.Length > 1 ? words[1] : string.Empty;
		string rest = words.Length > 2 ? words[2] : string.Empty;
		// The lookup runs for every verb; for swipe, turn and wait the second word is a number and
		// the result goes unused.
		GameObject target = Find(path);
		switch (words[0])
		{
			case "click":
				if (Refused(line, target)) yield break;
				Press(target, true);
				yield return null;
				Press(target, false);
				Button button = target.GetComponent<Button>();
				// The release happens first, and the click fires only if the object is still
				// active and its Button still interactable after the held frame. A handler that
				// disables the button on pointer down therefore cancels the click.
				if (button && button.interactable && target.activeInHierarchy) button.onClick.Invoke();
				yield return null;
				break;
			case "type":
				if (Refused(line, target)) yield break;
				// Setting the same text again fires no change event, since InputField.text ignores
				// an equal value.
				target.GetComponent<InputField>().text = rest;
				break;
			case "drag":
				if (Refused(line, target)) yield break;
				Press(target, true);
				Transform content = target.transform.Find("Content");
				// The content's y is set to the given number. In the next line it becomes a
				// normalized position of 1 - y / height, with the height at least 1: a 1200-high
				// content at y 600 reports (0, 0.5), and y 0 reports 1.
				content.localPosition = new Vector3(content.localPosition.x, Number(rest), 0);
				target.GetComponent<ScrollRect>().onValueChanged.Invoke(new Vector2(0, 1 - content.localPosition.y / Math.Max(1, ((RectTransform)content).sizeDelta.y)));
				Press(target, false);
				break;
			case "swipe":
				Vector3 centre = Find("Stage").transform.position;
				float start = Time.time;
				// The pointer moves from the stage centre along x over 0.2 seconds of frame time,
				// one step per frame. With "swipe -300" it is at x - 150 halfway through, and it
				// is released at the full distance.
				for (float t = 0; t < 1; t = Math.Min(1, (Time.time - start) / 0.2f))
				{
					Input.SetMouse(centre + new Vector3(Number(path) * t, 0, 0), true);
					yield return null;
				}
				Input.SetMouse(centre + new Vector3(Number(path), 0, 0), false);
				yield return null;
				break;
			case "slide":
				if (Refused(line, target)) yield break;
				Press(target, true);
				// Slider.value clamps to the slider's range, so a number beyond maxValue stops at
				// maxValue.
				target.GetComponent<Slider>().value = Number(rest);
				yield return null;
				Press(target, false);
				yield return null;
				break;
			case "turn":
				Find("Camera").transform.eulerAngles = new Vector3(0, Number(path), 0);
				break;
			case "push":
				// The payload is everything after the first five characters, "push ", with its own
				// spaces kept.
				Pushwoosh.Instance.Deliver(line.Substring(5));
				break;
			case "wait":
				// The second word is the wait in seconds of frame time; one frame runs per pass.
				for (float end = Time.time + Number(path); Time.time < end;) yield return null;
				break;
			case "until":
				// The optional third word is the timeout in seconds, 10 by default; the path is
				// looked up again every frame until the object exists and is active in the
				// hierarchy.
				float until = Time.time + (rest.Length > 0 ? Number(rest) : 10);
				while (!(target = Find(path)) || !target.activeInHierarchy)
				{
					if (Time.time > until)
					{
						Console.WriteLine("until " + path + ": timed out");
						yield break;
					}
					yield return null;
				}
				// A touch comes after the frame that first shows the object, so its Start has run.
				yield return null;
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	private static float Number(string text)
	{
		// The invariant culture makes "0.5" parse the same on any host; text that is not a number
		// throws, and Step prints it.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>Prints why a touch on the object is refused, if it is.</summary>
	private static bool Refused(string line, GameObject target)
	{
		Selectable selectable = target ? target.GetComponent<Selectable>() : null;
		// The reasons are checked in this order and the first one wins. A disabled raycaster on
		// Stage refuses every touch, even on an object that is otherwise fine.
		string reason = !target ? "not found"
			: !target.activeInHierarchy ? "inactive"
			: selectable && !selectable.interactable ? "not interactable"
			: !Find("Stage").GetComponent<GraphicRaycaster>().enabled ? "input blocked"
			: null;
		if (reason != null) Console.WriteLine(line + ": refused, " + reason);
		return reason != null;
	}

	/// <summary>Presses or releases the mouse on the object and tells its pointer handlers.</summary>
	private static void Press(GameObject target, bool down)
	{
		Input.SetMouse(target.transform.position, down);
		// Every component that handles pointer events gets its own fresh event, so Buttons,
		// InputFields and Sliders, all Selectables, are told too.
		foreach (Component handler in target.GetComponents<Component>())
		{
			if (down && handler is IPointerDownHandler) ((IPointerDownHandler)handler).OnPointerDown(new PointerEventData());
			if (!down && handler is IPointerUpHandler) ((IPointerUpHandler)handler).OnPointerUp(new PointerEventData());
		}
	}

	/// <summary>A path from a root object; Name#2 is the second of the siblings called Name.</summary>
	private static GameObject Find(string path)
	{
		// The search starts at the engine's roots and matches one part per level, so inactive
		// objects are found as well. "Stage/PageAge/ButtonValid" and
		// "Stage/PageAge/SelectList/ButtonValid" name different buttons, and "A#2" skips the first
		// sibling called A.
		IEnumerable<Transform> level = Engine.Roots.Select(r => r.transform);
		Transform found = null;
		foreach (string part in path.Split('/'))
		{
			string[] name = part.Split('#');
			int index = name.Length > 1 ? int.Parse(name[1]) : 1;
			found = level.Where(t => t.gameObject.name == name[0]).Skip(index - 1).FirstOrDefault();
			// A missing part anywhere along the path ends the search with null.
			if (found == null) return null;
			level = Enumerable.Range(0, found.childCount).Select(found.GetChild);
		}
		return found.gameObject;
	}

	/// <summary>What the user sees and hears.</summary>
	private static void PrintScreen()
	{
		var text = new StringBuilder("== screen\n");
		PrintObject(Find("Stage").transform, "Stage", text);
		// The first three children of Camera are listed, and a camera whose component is disabled
		// is left out.
		foreach (Transform camera in Enumerable.Range(0, 3).Select(Find("Camera").transform.GetChild))
		{
			Camera c = camera.GetComponent<Camera>();
			if (c.enabled) text.AppendLine("camera " + camera.gameObject.name + " fov=" + Format(c.fieldOfView));
		}
		GameObject sphere = Find("SphereVideo");
		MediaPlayerCtrl video = sphere.GetComponent<MediaPlayerCtrl>();
		text.AppendLine("video " + video.GetCurrentState() + " " + video.GetSeekPosition() + "/" + video.GetDuration() + "ms volume=" + Format(video.volume));
		AudioSource[] sources = sphere.GetComponents<AudioSource>();
		for (int i = 0; i < sources.Length; i++) text.AppendLine("audio " + i + " " + sources[i].state + " volume=" + Format(sources[i].volume));
		Console.Write(text.Append("== end\n"));
	}

	/// <summary>
	/// Each object prints one line with its path, then its text, input, slider, button, any alpha
	/// below 1 and any x scale other than 1. Children that are inactive in themselves are skipped
	/// together with everything under them.
	/// </summary>
	private static void PrintObject(Transform transform, string path, StringBuilder text)
	{
		var line = new StringBuilder(path);
		Text label = transform.GetComponent<Text>();
		if (label) line.Append(" \"" + label.text + "\"");
		InputField input = transform.GetComponent<InputField>();
		if (input) line.Append(" input=\"" + input.text + "\"");
		Slider slider = transform.GetComponent<Slider>();
		if (slider) line.Append(" slider=" + Format(slider.value) + "/" + Format(slider.maxValue));
		Button button = transform.GetComponent<Button>();
		if (button) line.Append(button.interactable ? " button" : " button(disabled)");
		Graphic graphic = transform.GetComponent<Graphic>();
		if (graphic && graphic.canvasRenderer.GetAlpha() < 1) line.Append(" alpha=" + Format(graphic.canvasRenderer.GetAlpha()));
		if (transform.localScale.x != 1) line.Append(" scale=" + Format(transform.localScale.x));
		text.AppendLine(line.ToString());
		var children = Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToList();
		foreach (Transform child in children.Where(c => c.gameObject.activeSelf))
		{
			var twins = children.Where(c => c.gameObject.name == child.gameObject.name).ToList();
			// The #n index counts every sibling with that name, inactive ones too, so a printed
			// path can be given back to Find. Among siblings A, A (inactive), A, the active ones
			// print as A#1 and A#3.
			string name = child.gameObject.name + (twins.Count > 1 ? "#" + (twins.IndexOf(child) + 1) : string.Empty);
			PrintObject(child, path + "/" + name, text);
		}
	}

	private static string Format(float value)
	{
		// At most two decimals are kept and trailing zeros are dropped: 1 gives "1", 0.5 gives
		// "0.5", 0.333 gives "0.33".
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
