/*
 * Drives the game from text commands on standard input and answers each one with what it changed
 * or what is shown. Setup registers the three level builders and the prefabs; Main loads level 0,
 * then passes each line to Run, which splits it into words, dispatches on the first word in Do and
 * turns any exception into one error line. Click, Set and Send find their object by name through
 * Find, refuse one covered by an active ClickBlocker (Click and Set also refuse one under a
 * disabled canvas), then fire the same UnityEvents or SendMessage calls the event system would.
 * Show prints the active hierarchy with Describe's summary of each object's state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part with the stand-in. Registers the levels and prefabs, reads
/// one command a line, feeds it to the game as input or UI events and prints what the screen shows.
/// </summary>
public static class Player
{
	/// <summary>
	/// The usage text returned for an unknown verb.
	/// </summary>
	const string Commands = "frames N, mouse X Y, down [B], up [B], scroll D, key NAME, keyup NAME, touch [X Y [X Y]], ui on|off, click NAME, set NAME VALUE, send NAME METHOD [ARG], show [NAME], quit";

	public static void Setup()
	{
		// Levels are registered as builders by number and only built on load; RegisterPrefabs runs
		// right after, before Main loads level 0.
		Host.RegisterLevel(0, Levels.MainMenu);
		Host.RegisterLevel(1, () => Levels.Game(false));
		Host.RegisterLevel(2, () => Levels.Game(true));
		Levels.RegisterPrefabs();
	}

	public static void Main()
	{
		Setup();
		Host.LoadLevel(0);
		string line;
		// Stops at end of input or after a quit command; each answer is printed as returned.
		while ((line = Console.ReadLine()) != null)
		{
			// Blank lines and lines starting with # are skipped without output.
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
				continue;
			string said = Run(line);
			Console.WriteLine(said);
			if (said == "quit")
				break;
		}
	}

	/// <summary>
	/// Performs one command line and returns what it did, one or more lines.
	/// </summary>
	public static string Run(string command)
	{
		List<string> words = Split(command);
		if (words.Count == 0)
			return "";
		try
		{
			// The verb is matched in lower case; the remaining words go to Do unchanged.
			return Do(words[0].ToLowerInvariant(), words.Skip(1).ToList());
		}
		catch (Exception e)
		{
			// Reflection wraps an exception thrown by an invoked method in
			// TargetInvocationException, so the inner one is reported. Any failure, such as a bad
			// number for int.Parse, comes back as one error line.
			if (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			return "error: " + e.GetType().Name + ": " + e.Message;
		}
	}

	static string Do(string verb, List<string> a)
	{
		// rest joins the arguments back with single spaces, for the commands that take a whole
		// name.
		string rest = string.Join(" ", a);
		switch (verb)
		{
			case "frames":
				// With no count, one frame runs. The level number is read before and after, so a
				// load that happens during those frames is reported.
				int count = a.Count > 0 ? int.Parse(a[0]) : 1;
				int level = Host.LoadedLevel;
				Host.RunFrames(count);
				return "ran " + count + " frames, t=" + F(Time.time) + "s" + (Host.LoadedLevel != level ? ", level " + Host.LoadedLevel + " loaded" : "");
			case "mouse":
				// Parsing uses the invariant culture, so 12.5 is read with a dot whatever the
				// machine's locale.
				Host.MousePosition = new Vector3(P(a[0]), P(a[1]), 0);
				return "pointer at " + F(P(a[0])) + " " + F(P(a[1]));
			case "down":
				Host.PressMouse(a.Count > 0 ? int.Parse(a[0]) : 0);
				return "mouse button " + (a.Count > 0 ? a[0] : "0") + " down";
			case "up":
				Host.ReleaseMouse(a.Count > 0 ? int.Parse(a[0]) : 0);
				return "mouse button " + (a.Count > 0 ? a[0] : "0") + " up";
			case "scroll":
				Host.Scroll(P(a[0]));
				return "scroll " + F(P(a[0]));
			case "key":
				Host.PressKey(Key(a[0]));
				return "key " + Key(a[0]) + " down";
			case "keyup":
				Host.ReleaseKey(Key(a[0]));
				return "key " + Key(a[0]) + " up";
			case "touch":
				// Pairs of numbers make fingers, and an odd last number is dropped: touch 10 20 30
				// sets one finger at (10,20), and touch with no numbers lifts every finger.
				Vector2[] fingers = new Vector2[a.Count / 2];
				for (int i = 0; i < fingers.Length; i++)
					fingers[i] = new Vector2(P(a[2 * i]), P(a[2 * i + 1]));
				Host.SetTouches(fingers);
				return fingers.Length == 0 ? "fingers lifted" : "fingers at " + string.Join(", ", fingers.Select(f => F(f.x) + " " + F(f.y)));
			case "ui":
				// Only the word on turns it on; off, any other word or nothing turns it off.
				Host.PointerOverUI = a.Count > 0 && a[0].ToLowerInvariant() == "on";
				return "pointer " + (Host.PointerOverUI ? "over the UI" : "over the universe");
			case "click":
				return Click(rest);
			case "set":
				return Set(a);
			case "send":
				return Send(a);
			case "show":
				return Show(a.Count == 0 ? null : rest);
			case "quit":
				return "quit";
		}
		return "unknown command " + verb + "; commands: " + Commands;
	}

	#region UI events
	/// <summary>
	/// A click as the event system delivers it: the Button's onClick, and OnPointerClick of the
	/// scripts that take clicks (the quality list, its rows, the saved-game cards). A target that
	/// takes no click passes it to its nearest parent that does.
	/// </summary>
	static string Click(string name)
	{
		GameObject target = Find(name);
		if (target == null)
			return "no active object " + name;
		// Walks from the named object up its parents to the first one with a Button or an
		// OnPointerClick method; only that one is checked and clicked.
		for (GameObject go = target; go != null; go = go.transform.parent == null ? null : go.transform.parent.gameObject)
		{
			Button button = go.GetComponent<Button>();
			bool handler = Scripts(go).Any(s => Method(s, "OnPointerClick", 0) != null);
			if (button == null && !handler)
				continue;
			// A disabled canvas, a covering blocker or a disabled Button stops the click, checked
			// in that order.
			if (!OnScreen(go))
				return go.name + " is on a hidden canvas";
			string blocked = Blocked(go);
			if (blocked != null)
				return blocked;
			if (button != null && !button.enabled)
				return go.name + " is disabled";
			// An object with both gets onClick first, then OnPointerClick through SendMessage.
			if (button != null)
				button.onClick.Invoke();
			if (handler)
				go.SendMessage("OnPointerClick");
			return "clicked " + go.name;
		}
		return target.name + " takes no click";
	}

	static string Set(List<string> a)
	{
		GameObject go = null;
		string value = null;
		// Tries the longest name first: for set Music Volume 0.5 it looks for Music Volume with
		// the value 0.5 before Music with the value Volume 0.5. The value always keeps at least
		// the last word.
		for (int i = a.Count - 1; i >= 1 && go == null; i--)
		{
			go = Find(string.Join(" ", a.Take(i)));
			value = string.Join(" ", a.Skip(i));
		}
		if (go == null)
			return "usage: set NAME VALUE, with NAME an active slider, toggle or input field";
		if (!OnScreen(go))
			return go.name + " is on a hidden canvas";
		string blocked = Blocked(go);
		if (blocked != null)
			return blocked;
		Slider slider = go.GetComponent<Slider>();
		Toggle toggle = go.GetComponent<Toggle>();
		TwoImageToggle switcher = go.GetComponent<TwoImageToggle>();
		InputField field = go.GetComponent<InputField>();
		// Only the first matching kind is set, checked in this order; a slider's value is parsed
		// as a float and a toggle's with Bool.
		if (slider != null)
			slider.value = P(value);
		else if (toggle != null)
			toggle.isOn = Bool(value);
		else if (switcher != null)
		{
			// A switch is only tapped, as a click does.
			if (switcher.IsOn() != Bool(value))
				go.GetComponent<Button>().onClick.Invoke();
		}
		else if (field != null)
		{
			// A disabled field counts as locked and keeps its text; otherwise the text is set and
			// onEndEdit fires with it, as finishing an edit would.
			if (!field.enabled)
				return go.name + " is locked";
			field.text = value;
			field.onEndEdit.Invoke(value);
		}
		else
			return go.name + " is not a slider, toggle or input field";
		// The reply shows the control's state after the change, through Describe.
		return go.name + ": " + Describe(go).Trim();
	}

	/// <summary>
	/// The call an event wired in the inspector makes: SendMessage to the object, with the
	/// argument turned into the parameter type of the method its scripts have.
	/// </summary>
	static string Send(List<string> a)
	{
		// Splits the words into NAME, METHOD and ARG, trying the longest name first; METHOD is the
		// word right after the name, and all later words form the argument. A hidden canvas does
		// not stop a send, only a covering blocker does.
		for (int i = a.Count - 1; i >= 1; i--)
		{
			GameObject go = Find(string.Join(" ", a.Take(i)));
			if (go == null)
				continue;
			string blocked = Blocked(go);
			if (blocked != null)
				return blocked;
			string method = a[i];
			string arg = i + 1 < a.Count ? string.Join(" ", a.Skip(i + 1)) : null;
			MethodInfo found = null;
			foreach (MonoBehaviour script in Scripts(go))
				found = found ?? Method(script, method, arg == null ? 0 : 1, arg);
			if (found == null)
				return "no script on " + go.name + " has " + method + (arg == null ? "()" : "(one argument taking " + arg + ")");
			if (arg == null)
			{
				go.SendMessage(method);
				return "sent " + method + "() to " + go.name;
			}
			// The argument is converted again to that parameter's type; Method only accepted the
			// method because this conversion gave a value.
			object value = Convert(arg, found.GetParameters()[0].ParameterType);
			go.SendMessage(method, value);
			return "sent " + method + "(" + arg + ") to " + go.name;
		}
		return "usage: send NAME METHOD [ARG], with NAME an active object";
	}

	/// <summary>
	/// Names the active blocker that covers the object, whose image the event system's raycast
	/// meets first; null when none does.
	/// </summary>
	static string Blocked(GameObject go)
	{
		// Scans every active object of the scene in hierarchy order and names the first whose
		// ClickBlocker covers go; blockers under an inactive parent are never reached.
		GameObject blocker = Host.SceneRoots().SelectMany(Active).FirstOrDefault(g => g.GetComponent<ClickBlocker>() != null && g.GetComponent<ClickBlocker>().Covers(go));
		return blocker == null ? null : go.name + " is behind " + blocker.name;
	}

	static IEnumerable<MonoBehaviour> Scripts(GameObject go)
	{
		return go.GetComponents<MonoBehaviour>().Where(s => s != null);
	}

	/// <summary>
	/// An instance method of the script with that name and parameter count whose parameter takes
	/// the argument; a string parameter is tried last.
	/// </summary>
	static MethodInfo Method(MonoBehaviour script, string name, int parameters, string arg = null)
	{
		// Candidates with a string parameter sort last, so a typed parameter gets the first try:
		// with Foo(int) and Foo(string), 5 picks the int one, while abc, which ChangeType cannot
		// parse, falls to the string one. A zero-parameter call takes the first match.
		return script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => m.Name == name && m.GetParameters().Length == parameters)
			.OrderBy(m => parameters == 1 && m.GetParameters()[0].ParameterType == typeof(string))
			.FirstOrDefault(m => parameters == 0 || Convert(arg, m.GetParameters()[0].ParameterType) != null);
	}

	static object Convert(string arg, Type type)
	{
		try
		{
			// Every failure, including Bool's FormatException and an unknown enum name, becomes
			// null.
			if (type == typeof(string))
				return arg;
			if (type == typeof(bool))
				return Bool(arg);
			// Enum names match without regard to case.
			if (type.IsEnum)
				return Enum.Parse(type, arg, true);
			// A GameObject is found by name, and is null when no active one matches.
			if (type == typeof(GameObject))
				return Find(arg);
			// Any other type goes through ChangeType with the invariant culture.
			return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return null;
		}
	}
	#endregion

	#region The screen
	/// <summary>
	/// The active objects under NAME, or the whole scene, indented by depth, each with what a
	/// player sees of it.
	/// </summary>
	static string Show(string name)
	{
		StringBuilder text = new StringBuilder();
		if (name == null)
		{
			// The whole-scene view starts with a header line, and each object then adds its own
			// line.
			text.Append("level " + Host.LoadedLevel + ", t=" + F(Time.time) + "s");
			foreach (GameObject root in Host.SceneRoots())
				Show(root, 0, text);
		}
		else
		{
			GameObject go = Find(name);
			if (go == null)
				return "no active object " + name;
			Show(go, 0, text, true);
		}
		// With a name, the text starts with the newline Show writes before every object, which is
		// trimmed here.
		return text.ToString().TrimStart('\n');
	}

	/// <summary>
	/// A hidden canvas shows nothing of what it holds, unless it is the object asked for.
	/// </summary>
	static void Show(GameObject go, int depth, StringBuilder text, bool asked = false)
	{
		// Inactive objects and everything under them are left out.
		if (!go.activeSelf)
			return;
		text.Append('\n').Append(' ', depth * 2).Append(go.name).Append(Describe(go));
		// A disabled canvas is listed itself but its children are not, unless it is the object
		// asked for.
		if (!asked && go.GetComponent<Canvas>() != null && !go.GetComponent<Canvas>().enabled)
			return;
		foreach (Transform child in go.transform)
			Show(child.gameObject, depth + 1, text);
	}

	/// <summary>
	/// Appends a part for each component kind found, in a fixed order; an object with none of them
	/// gets an empty string.
	/// </summary>
	static string Describe(GameObject go)
	{
		StringBuilder s = new StringBuilder();
		Canvas canvas = go.GetComponent<Canvas>();
		if (canvas != null)
			s.Append(canvas.enabled ? "  canvas on" : "  canvas off");
		CanvasGroup group = go.GetComponent<CanvasGroup>();
		if (group != null)
			s.Append("  alpha=" + F(group.alpha));
		Animator animator = go.GetComponent<Animator>();
		if (animator != null && animator.CurrentState != null)
			s.Append("  anim=" + animator.CurrentState);
		Text label = go.GetComponent<Text>();
		if (label != null)
			s.Append("  \"" + label.text.Replace("\n", "\\n") + "\"");
		Image image = go.GetComponent<Image>();
		if (image != null)
			s.Append(image.enabled ? "  image a=" + F(image.color.a) : "  image hidden");
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null)
			s.Append(toggle.isOn ? "  toggle on" : "  toggle off");
		TwoImageToggle switcher = go.GetComponent<TwoImageToggle>();
		if (switcher != null)
			s.Append(switcher.IsOn() ? "  switch on" : "  switch off");
		Slider slider = go.GetComponent<Slider>();
		if (slider != null)
			s.Append("  slider=" + F(slider.value));
		InputField field = go.GetComponent<InputField>();
		if (field != null)
			s.Append("  input \"" + field.text + "\"" + (field.enabled ? "" : " locked"));
		ProgressBar progress = go.GetComponent<ProgressBar>();
		if (progress != null)
			s.Append("  progress=" + F(progress.GetProgress()));
		// [click] marks what Click would act on: a Button or a script with an OnPointerClick
		// method.
		if (go.GetComponent<Button>() != null || Scripts(go).Any(m => Method(m, "OnPointerClick", 0) != null))
			s.Append("  [click]");
		Light light = go.GetComponent<Light>();
		if (light != null)
			s.Append(light.enabled ? "  light on" : "  light off");
		Camera camera = go.GetComponent<Camera>();
		if (camera != null)
			s.Append("  camera " + (camera.enabled ? "on" : "off") + " pos=" + V(camera.transform.position)
				+ (camera.orthographic ? " ortho size=" + F(camera.orthographicSize) : " persp fov=" + F(camera.fieldOfView)));
		CameraController controller = go.GetComponent<CameraController>();
		if (controller != null)
			s.Append(" focus=" + V(controller.Focus) + (controller.FollowedGameObject != null ? " following " + controller.FollowedGameObject.name : "")
				+ (controller.VisualizeMovementPlane ? " grid" : ""));
		int lenses = go.GetComponents<GravitationalLens>().Length;
		if (lenses > 0)
			s.Append("  lenses=" + lenses);
		GameSceneInputController input = go.GetComponent<GameSceneInputController>();
		if (input != null)
			s.Append("  next " + input.NextBodyPrefabName + " m=" + F(input.NextBodyMass) + " rpm=" + F(input.NextBodyRPM)
				+ (GameSceneInputController.NextBodyIsFixed ? " fixed" : "") + (GameSceneInputController.NextBodyIsRepulsive ? " repulsive" : "")
				+ (input.OrbitCenter != null ? " orbit around " + input.OrbitCenter.name : "") + (GameSceneInputController.Enabled ? "" : " input off"));
		GravityHandler body = go.GetComponent<GravityHandler>();
		if (body != null)
			s.Append("  body " + body.PrefabName + " m=" + F(body.Mass) + " pos=" + V(go.transform.position) + " v=" + V(body.Velocity)
				+ (body.FixedPosition ? " fixed" : "") + (body.enabled ? "" : " unlaunched")
				+ (go.GetComponent<TrailRenderer>() != null && go.GetComponent<TrailRenderer>().enabled ? " path" : ""));
		SimpleSpin[] spins = go.GetComponents<SimpleSpin>();
		if (spins.Length > 0)
			s.Append(" spin=" + F(spins[0].RevolutionsPerMinute) + "rpm" + (spins.Length > 1 ? " x" + spins.Length + " axes" : "") + " facing=" + V(go.transform.forward));
		ParticleSystem particles = go.GetComponent<ParticleSystem>();
		if (particles != null)
			s.Append(particles.isPlaying ? "  particles on" : "  particles off");
		// Bodies report their position in their own part; other objects are placed and sized only
		// when their scale differs from one, with size taken from the x scale.
		if (body == null && go.transform.localScale != Vector3.one)
			s.Append("  at " + V(go.transform.position) + " size=" + F(go.transform.localScale.x));
		return s.ToString();
	}
	#endregion

	#region Names and values
	/// <summary>
	/// The active object with that name (one on a shown canvas first), else the one whose Text
	/// shows it. "A/B" is the object B beside or under A, e.g. "My Save/Delete".
	/// </summary>
	static GameObject Find(string name)
	{
		// A slash splits a path only when it is neither first nor last, so /A and A/ are looked up
		// as plain names. The part before it is found recursively, so A/B/C works too.
		int slash = name.LastIndexOf('/');
		if (slash > 0 && slash < name.Length - 1)
		{
			string child = name.Substring(slash + 1);
			GameObject start = Find(name.Substring(0, slash));
			// From A, each parent in turn is searched through its active descendants for B, so B
			// may be A's child, its sibling or under any ancestor; a miss falls through to a
			// whole-scene search for the full name, slash included.
			for (Transform t = start == null ? null : start.transform; t != null; t = t.parent)
			{
				GameObject hit = Active(t.gameObject).FirstOrDefault(g => Same(g.name, child));
				if (hit != null)
					return hit;
			}
		}
		List<GameObject> all = Host.SceneRoots().SelectMany(Active).ToList();
		// Names are matched first, and Text contents only when no name matches. Among the matches,
		// one with no disabled canvas above it wins, else the first in hierarchy order.
		List<GameObject> named = all.Where(g => Same(g.name, name)).ToList();
		if (named.Count == 0)
			named = all.Where(g => g.GetComponent<Text>() != null && Same(g.GetComponent<Text>().text, name)).ToList();
		return named.FirstOrDefault(OnScreen) ?? named.FirstOrDefault();
	}

	static IEnumerable<GameObject> Active(GameObject go)
	{
		// Depth-first, each parent before its children, skipping an inactive object and everything
		// under it.
		if (!go.activeSelf)
			yield break;
		yield return go;
		foreach (Transform child in go.transform)
			foreach (GameObject g in Active(child.gameObject))
				yield return g;
	}

	static bool OnScreen(GameObject go)
	{
		// A disabled Canvas on the object or on any parent hides it.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && !canvas.enabled)
				return false;
		}
		return true;
	}

	static bool Same(string a, string b)
	{
		// Case and surrounding spaces are ignored, and a null a never matches.
		return a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Words of the line; "double quotes" keep a name or value with spaces in one word.
	/// </summary>
	static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		// Splitting on quotes makes the odd-numbered parts the quoted ones, marked with a leading
		// quote so they stay whole. For set "Save Name" My Universe, the words are set, Save Name,
		// My and Universe.
		foreach (string part in line.Trim().Split('"').Select((p, i) => i % 2 == 1 ? "\"" + p : p))
		{
			if (part.StartsWith("\""))
				words.Add(part.Substring(1));
			else
				words.AddRange(part.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		}
		return words;
	}

	static float P(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static bool Bool(string s)
	{
		switch (s.Trim().ToLowerInvariant())
		{
			case "on": case "true": case "1": case "yes": return true;
			case "off": case "false": case "0": case "no": return false;
		}
		// Any other word throws, which Convert turns into null and Run into an error line.
		throw new FormatException("not on or off: " + s);
	}

	static KeyCode Key(string s)
	{
		// Key names ignore case, so escape and Escape give the same KeyCode.
		return (KeyCode)Enum.Parse(typeof(KeyCode), s, true);
	}

	static string F(float f)
	{
		// At most two decimals, no trailing zeros, and a dot separator: 1.5 prints 1.5, 2 prints 2
		// and 12.3456 prints 12.35.
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string V(Vector3 v)
	{
		return "(" + F(v.x) + "," + F(v.y) + "," + F(v.z) + ")";
	}
	#endregion
}
