// Host: the Unity player's part for a session: loads the first scene, steps frames and takes typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// One game session: Start() registers the scenes and prefabs and loads LoaderScene; Run(command) runs a
	/// typed command and returns what it printed; Look() describes the active scene.
	/// </summary>
	public class GameHost
	{
		const int FramesPerSecond = 60;
		const float SettleSeconds = 2f;
		const float MaxSettleSeconds = 30f;
		const double MaxRealSeconds = 20;

		public bool Verbose = Environment.GetEnvironmentVariable("GAME_VERBOSE") == "1";
		public bool Quit { get; private set; }

		readonly List<string> log = new List<string>();
		static readonly List<string> warnings = new List<string>();
		int errorsSeen;

		/// <summary>A problem the host met while building (a missing class or place); shown with the next output.</summary>
		public static void Warn(string message) => warnings.Add("host: " + message);

		static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// ---------------------------------------------------------------- start

		/// <summary>Starts clean (EngineHost.Reset), registers everything, loads LoaderScene and runs frames until the boot has left it and is idle.</summary>
		public string Start()
		{
			string logs = Captured(() => {
				EngineHost.Reset();
				errorsSeen = 0;
				Prefabs.RegisterAll();
				Scenes.RegisterAll();
				SceneManager.LoadScene("LoaderScene");
				var watch = Stopwatch.StartNew();
				string shown = "";
				for (int frames = 0; ActiveScene() == "LoaderScene" && frames < 120 * FramesPerSecond && watch.Elapsed.TotalSeconds < 60; frames++) {
					StepFrame();
					// What the loader shows (its status and progress texts), each time it changes.
					string texts = string.Concat(AllObjects().Where(g => g.transform.parent == null).Select(r => Texts(r.transform, null)));
					if (texts != shown && ActiveScene() == "LoaderScene")
						log.Add("loader:" + (shown = texts));
					if (EngineHost.IsBusy)
						System.Threading.Thread.Sleep(2);
				}
				Settle(SettleSeconds);
			});
			return logs + TakeLog() + Look();
		}

		/// <summary>Runs host work with the engine's log (stderr) caught: returned as "log:" lines when verbose (errors come from EngineHost.Errors).</summary>
		string Captured(Action work)
		{
			var old = Console.Error;
			var caught = new System.IO.StringWriter();
			Console.SetError(caught);
			try {
				work();
			}
			finally {
				Console.SetError(old);
			}
			if (!Verbose)
				return "";
			var lines = caught.ToString().Split('\n').Select(l => l.TrimEnd()).Where(l => l.Length > 0
				&& !l.StartsWith("Error: ") && !l.StartsWith("Exception: ") && !l.StartsWith("   at ") && !l.StartsWith("---"));
			return string.Concat(lines.Select(l => "log: " + l + "\n"));
		}

		/// <summary>Host warnings and the errors the game logged (Debug.LogError, exceptions) since the last output; the first line of each unless verbose.</summary>
		string TakeLog()
		{
			foreach (var w in warnings)
				log.Add(w);
			warnings.Clear();
			var errors = EngineHost.Errors;
			for (; errorsSeen < errors.Count; errorsSeen++)
				log.Add("error: " + (Verbose ? errors[errorsSeen] : errors[errorsSeen].Split('\n')[0].TrimEnd()));
			var s = string.Concat(log.Select(l => l + "\n"));
			log.Clear();
			return s;
		}

		/// <summary>The loaded scenes (MainScene stays under the screen scene), e.g. "MainScene+MapScene".</summary>
		static string ActiveScene() => string.Join("+", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).Where(n => !string.IsNullOrEmpty(n)));

		void StepFrame()
		{
			try {
				EngineHost.Step();
			}
			catch (Exception e) {
				log.Add("exception: " + e.GetType().Name + ": " + e.Message + (Verbose ? "\n" + e.StackTrace : ""));
			}
			Trace();
			NoteFlies();
		}

		// ---------------------------------------------------------------- what a command passed through

		readonly List<string> seenWindows = new List<string>();
		readonly List<string> pointerTrace = new List<string>();
		string pointerStart;

		/// <summary>
		/// Notes each frame the open windows (a narrator line may come and go within one command) and the
		/// tutorial pointer: where it was shown and the board cells it passes over (cell (c,r) of its canvas
		/// at x = -6 + 66.5(c-3), y = -22 + 66(r-3)).
		/// </summary>
		void Trace()
		{
			foreach (var w in OpenWindows()) {
				string line = "window: " + w.GetType().Name + Texts(w.transform, null);
				if (!seenWindows.Contains(line))
					seenWindows.Add(line);
			}
			var pointer = UnityEngine.Object.FindObjectOfType<Pointer>();
			if (pointer == null || !pointer.gameObject.activeInHierarchy) {
				pointerStart = null;
				return;
			}
			var at = ((RectTransform)pointer.transform).anchoredPosition;
			float c = (at.x + 6f) / 66.5f + 3f, r = (at.y + 22f) / 66f + 3f;
			int ci = (int)Math.Round(c), ri = (int)Math.Round(r);
			string cell = Math.Abs(c - ci) < 0.4f && Math.Abs(r - ri) < 0.4f && ci >= 0 && ci < Grid.CELL_COL && ri >= 0 && ri < Grid.CELL_ROW ? ci + "," + ri : null;
			pointerStart = pointerStart ?? cell ?? "(" + Math.Round(at.x) + "," + Math.Round(at.y) + ")";
			foreach (var mark in new[] { pointerStart, cell })
				if (mark != null && !pointerTrace.Contains(mark))
					pointerTrace.Add(mark);
		}

		/// <summary>Windows that came and went during the command, and the pointer's cells, as "~ " lines.</summary>
		string Traced(string before, string after)
		{
			var s = new StringBuilder();
			foreach (var line in seenWindows.Where(l => !before.Contains(l + "\n") && !after.Contains(l + "\n")))
				s.Append("~ ").Append(line).Append('\n');
			if (pointerTrace.Count > 0)
				s.Append("~ pointer: ").Append(string.Join(" ", pointerTrace)).Append('\n');
			return s.ToString();
		}

		/// <summary>Texts that flew up over the board (TextFly, shown for under two seconds) during a command, in order.</summary>
		readonly List<string> flown = new List<string>();
		readonly HashSet<TextFly> flying = new HashSet<TextFly>();

		void NoteFlies()
		{
			var now = new HashSet<TextFly>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
				foreach (var fly in SceneManager.GetSceneAt(i).GetRootGameObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TextFly>()).Where(f => f != null)) {
					now.Add(fly);
					if (!flying.Contains(fly))
						flown.Add((typeof(TextFly).GetField("textMesh", Any)?.GetValue(fly) as TextMesh)?.text);
				}
			flying.Clear();
			flying.UnionWith(now);
		}

		/// <summary>
		/// Runs frames until the game is idle: no web request or async operation pending and at least minSeconds
		/// of game time since the last one ended (so what a slow reply starts, e.g. a scene change, runs as after
		/// a quick one); at most MaxSettleSeconds of game time and MaxRealSeconds of real time.
		/// While a request is pending frames are spaced in real time so the game's own time-outs stay fair.
		/// </summary>
		void Settle(float minSeconds)
		{
			var watch = Stopwatch.StartNew();
			int min = (int)(minSeconds * FramesPerSecond), max = (int)(Math.Max(minSeconds, MaxSettleSeconds) * FramesPerSecond);
			for (int frame = 0, idleFrom = 0; frame < max && watch.Elapsed.TotalSeconds < MaxRealSeconds; frame++) {
				StepFrame();
				bool busy = EngineHost.IsBusy;
				if (busy)
					idleFrom = frame + 1;
				if (frame + 1 - idleFrom >= min && !busy)
					break;
				if (busy)
					System.Threading.Thread.Sleep(2);
			}
		}

		void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				StepFrame();
		}

		// ---------------------------------------------------------------- commands

		/// <summary>Runs one typed command and returns what it printed: log lines, then what changed in Look().</summary>
		public string Run(string command)
		{
			var words = (command ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return "";
			string verb = words[0].ToLowerInvariant();
			if (verb == "look")
				return TakeLog() + Look();
			if (verb == "quit" || verb == "exit") {
				Quit = true;
				return "";
			}
			string before = Look();
			seenWindows.Clear();
			pointerTrace.Clear();
			string result = "";
			flown.Clear();
			int adsBefore = AppodealAds.Unity.Android.AndroidAppodealClient.Shown.Count;
			string logs = Captured(() => {
				try {
					result = Do(verb, words.Skip(1).ToArray(), command.Trim());
				}
				catch (Exception e) {
					result = "error: " + (Verbose ? e.ToString() : e.GetType().Name + ": " + e.Message) + "\n";
				}
			});
			string after = Look();
			string flew = flown.Count == 0 ? "" : "flew:" + string.Concat(flown.Select(t => " '" + t + "'")) + "\n";
			string ads = string.Concat(AppodealAds.Unity.Android.AndroidAppodealClient.Shown.Skip(adsBefore).Select(a => "ad: " + a + "\n"));
			return result + logs + TakeLog() + flew + ads + Traced(before, after) + Diff(before, after);
		}

		string Do(string verb, string[] args, string line)
		{
			switch (verb) {
			case "tap":
				return Tap(args);
			case "swipe":
				return Swipe(args.Select(ParseCell).ToList());
			case "touch":
				if (args.Length != 1)
					return "usage: touch c,r\n";
				return Swipe(new List<Vector2> { ParseCell(args[0]) });
			case "type":
				return Type(args, line);
			case "wait":
				float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 1f;
				Frames((int)(seconds * FramesPerSecond));
				Settle(0f);
				return "";
			case "scroll":
				return Scroll(args);
			case "pause":
			case "resume":
				EngineHost.SetApplicationPause(verb == "pause");
				Settle(SettleSeconds);
				return "";
			default:
				return "commands: look | tap NAME [INDEX] | swipe c,r c,r ... | touch c,r | type NAME TEXT | scroll top|bottom | wait SECONDS | pause | resume | quit\n";
			}
		}

		/// <summary>Presses an active, interactable button by its object name, its method name (+ index) or its owner's name.</summary>
		string Tap(string[] args)
		{
			if (args.Length == 0)
				return "usage: tap NAME [INDEX]\n";
			string name = string.Join(" ", args);
			var buttons = ReachableButtons();
			var hit = buttons.Where(b => Names(b).Contains(name)).ToList();
			if (hit.Count == 0 && args.Length > 1 && int.TryParse(args[args.Length - 1], out int index)) {
				string baseName = string.Join(" ", args.Take(args.Length - 1));
				var same = buttons.Where(b => Names(b).Contains(baseName)).ToList();
				if (index >= 0 && index < same.Count)
					hit.Add(same[index]);
			}
			if (hit.Count == 0) {
				var covered = AllObjects().Select(g => g.GetComponent<Button>()).Where(b => b != null && Usable(b) && Names(b).Contains(name)).Any();
				return "no button '" + name + "'" + (covered ? " reachable (covered by a window)" : "") + "; buttons: " + ButtonList() + "\n";
			}
			var button = hit[0];
			button.onClick.Invoke();
			Settle(SettleSeconds);
			return "";
		}

		/// <summary>Drags a scroll view (the map) to its top or bottom end.</summary>
		string Scroll(string[] args)
		{
			var scroll = AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<ScrollRect>()).FirstOrDefault(r => r != null);
			if (scroll == null || args.Length != 1 || args[0] != "top" && args[0] != "bottom")
				return scroll == null ? "no scroll view in this scene\n" : "usage: scroll top|bottom\n";
			scroll.verticalNormalizedPosition = args[0] == "top" ? 1f : 0f;
			Settle(SettleSeconds);
			return "";
		}

		/// <summary>Drags the pointer through cells: down at the first, moving through each, up at the last.</summary>
		string Swipe(List<Vector2> cells)
		{
			if (cells.Count == 0)
				return "usage: swipe c,r c,r ...\n";
			var grid = FindComponent<Grid>();
			if (grid == null)
				return "no board in this scene\n";
			var points = cells.Select(c => (Vector2)(grid.transform.position + grid.GetCellLocalPosition((int)c.x, (int)c.y))).ToList();
			EngineHost.SetPointer(true, points[0]);
			Frames(3);
			for (int i = 1; i < points.Count; i++) {
				EngineHost.SetPointer(true, points[i]);
				Frames(3);
			}
			EngineHost.SetPointer(false, points[points.Count - 1]);
			Frames(1);
			Settle(SettleSeconds);
			// A move resolves over a few seconds (deletes, falls, a new row): run on until the board takes input again.
			var game = FindComponent<GameController>();
			var field = typeof(GameController).GetField("isInputAccess", Any);
			for (int i = 0; game != null && i < MaxSettleSeconds * FramesPerSecond && !(bool)field.GetValue(game) && TopWindow() == null
				&& game.GetType().GetField("gameState", Any).GetValue(game).ToString() == "Play"; i++)
				StepFrame();
			return "";
		}

		static Vector2 ParseCell(string s)
		{
			var p = s.Split(',');
			int c = int.Parse(p[0]), r = int.Parse(p[1]);
			if (c < 0 || c >= Grid.CELL_COL || r < 0 || r >= Grid.CELL_ROW)
				throw new ArgumentException("cell out of the board: " + s);
			return new Vector2(c, r);
		}

		/// <summary>Sets an input field's text and fires its end-edit event.</summary>
		string Type(string[] args, string line)
		{
			if (args.Length < 1)
				return "usage: type NAME TEXT\n";
			var field = AllObjects().Where(g => g.activeInHierarchy && g.name == args[0]).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null);
			if (field == null)
				return "no input field '" + args[0] + "'\n";
			int at = line.IndexOf(args[0], line.IndexOf(' ')) + args[0].Length;
			field.text = line.Substring(at).Trim();
			var endEdit = field.GetType().GetProperty("onEndEdit")?.GetValue(field) ?? field.GetType().GetField("onEndEdit")?.GetValue(field);
			endEdit?.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(endEdit, new object[] { field.text });
			Settle(SettleSeconds);
			return "";
		}

		// ---------------------------------------------------------------- scene walk

		/// <summary>Every object of the loaded scenes (built by the host, plus what the game made under them or at the top).</summary>
		static IEnumerable<GameObject> AllObjects()
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
				foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
					foreach (var go in Walk(root.transform))
						yield return go;
		}

		static IEnumerable<GameObject> Walk(Transform t)
		{
			yield return t.gameObject;
			foreach (Transform child in t)
				foreach (var go in Walk(child))
					yield return go;
		}

		static T FindComponent<T>() where T : Component
		{
			foreach (var go in AllObjects()) {
				var c = go.GetComponent<T>();
				if (c != null)
					return c;
			}
			return null;
		}

		static bool Usable(Button b) => b.gameObject.activeInHierarchy && b.enabled && b.interactable;

		/// <summary>
		/// The name to tap a button by: its method (+ index), or where several reachable buttons share that,
		/// its owner's name ("MapLevel 3") or its object's name.
		/// </summary>
		static string Label(Button b, List<Button> reachable)
		{
			var names = Names(b);
			if (reachable.Count(x => Names(x)[0] == names[0]) == 1)
				return names[0];
			return names.Count > 2 ? names[2] : names[1];
		}

		/// <summary>Button names, numbered runs shortened: "MapLevel 1..10".</summary>
		static string ButtonList()
		{
			var reachable = ReachableButtons();
			var names = reachable.Select(b => Label(b, reachable)).Distinct().ToList();
			var result = new List<string>();
			foreach (var name in names) {
				var m = System.Text.RegularExpressions.Regex.Match(name, "^(.*) (\\d+)$");
				if (!m.Success) {
					result.Add(name);
					continue;
				}
				var numbers = names.Select(n => System.Text.RegularExpressions.Regex.Match(n, "^" + System.Text.RegularExpressions.Regex.Escape(m.Groups[1].Value) + " (\\d+)$"))
					.Where(x => x.Success).Select(x => int.Parse(x.Groups[1].Value)).ToList();
				if (numbers.Count < 3 || numbers.Max() - numbers.Min() + 1 != numbers.Count)
					result.Add(name);
				else if (int.Parse(m.Groups[2].Value) == numbers[0])
					result.Add(m.Groups[1].Value + " " + numbers.Min() + ".." + numbers.Max());
			}
			return string.Join(", ", result);
		}

		/// <summary>Names a button answers to: its method label (or object name), its object's name, and its owner's name when that owner has only this button.</summary>
		static List<string> Names(Button b)
		{
			var label = b.GetComponent<Click>()?.Label ?? b.gameObject.name;
			var names = new List<string> { label, b.gameObject.name };
			var owner = b.transform.parent;
			if (b.gameObject.name == label && owner != null && owner.Cast<Transform>().Count(t => t.GetComponent<Button>() != null) == 1)
				names.Add(owner.gameObject.name);
			return names;
		}

		/// <summary>Usable buttons; while a window is open only those in the top window and the top bar (a window covers the rest).</summary>
		static List<Button> ReachableButtons()
		{
			var top = TopWindow();
			var bar = FindComponent<UiTopBar>();
			bool barShown = bar != null && TopBarShown(bar);
			return AllObjects().Select(g => g.GetComponent<Button>()).Where(b => b != null && Usable(b)).Where(b => {
				bool inBar = bar != null && IsUnder(b.transform, bar.transform);
				return inBar ? barShown : top == null || IsUnder(b.transform, top.transform);
			}).ToList();
		}

		static bool TopBarShown(UiTopBar bar) => bar.gameObject.activeInHierarchy && (bool)(typeof(UiTopBar).GetField("isShow", Any)?.GetValue(bar) ?? true);

		static bool IsUnder(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
				if (t == root)
					return true;
			return false;
		}

		static List<Window> OpenWindows()
		{
			var manager = WindowManager.Instance;
			var list = manager == null ? null : typeof(WindowManager).GetField("windowList", Any)?.GetValue(manager) as List<Window>;
			return list == null ? new List<Window>() : list.Where(w => w != null && w.gameObject.activeInHierarchy).ToList();
		}

		static Window TopWindow() => OpenWindows().LastOrDefault();

		// ---------------------------------------------------------------- look

		/// <summary>The active scene: open windows with their texts, top bar, level, board, texts on screen and buttons.</summary>
		public string Look()
		{
			var s = new StringBuilder();
			s.Append("scenes: ").Append(ActiveScene()).Append('\n');
			var windows = OpenWindows();
			foreach (var w in windows)
				s.Append("window: ").Append(w.GetType().Name).Append(w == windows.Last() ? "" : " (under)").Append(Texts(w.transform, null)).Append('\n');
			var bar = FindComponent<UiTopBar>();
			if (bar != null && bar.gameObject.activeInHierarchy) {
				s.Append("topbar: ").Append(TopBarShown(bar) ? "shown" : "hidden").Append(" coins ").Append(Player.Coins).Append(" energy ")
					.Append(Player.IsEnergyInfinity ? "infinite" : Player.Energy.ToString()).Append(Texts(bar.GetComponentInChildren<UiEnergy>().transform, null)).Append('\n');
			}
			var game = FindComponent<GameController>();
			if (game != null)
				LookGame(game, s);
			var nodes = AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<MapLevel>()).Where(m => m != null && m.level != null).ToList();
			if (nodes.Count > 0)
				s.Append("map levels (# locked, * stars):").Append(string.Concat(nodes.Select(m => " " + m.level.index + (m.level.IsOpen ? new string('*', m.level.Stars) : "#")))).Append('\n');
			var fog = nodes.Count > 0 ? FindComponent<UiFogWar>() : null;
			if (fog != null && fog.gameObject.activeInHierarchy)
				s.Append("map fog:").Append(string.Concat(fog.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.EndsWith("GameObject")).Select(t => t.name.Replace("GameObject", ""))
					.Select(b => " " + b + "=" + fog.transform.Cast<Transform>().FirstOrDefault(t => t.name == b + "Image")?.GetComponent<Image>()?.sprite?.name))).Append('\n');
			var map = nodes.Count > 0 ? FindComponent<MapController>() : null;
			if (map != null)
				LookMapFriends(map, nodes, s);
			var hudRoots = AllObjects().Where(g => g.transform.parent == null && g.GetComponent<WindowManager>() == null).ToList();
			string hud = string.Concat(hudRoots.Select(r => Texts(r.transform, bar)));
			if (hud.Length > 0)
				s.Append("texts:").Append(hud).Append('\n');
			var notes = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled;
			if (notes.Count > 0)
				s.Append("notifications:").Append(string.Concat(notes.Select(n => " '" + n.Message + "' in " + n.Delay))).Append('\n');
			if (EngineHost.OpenedUrls.Count > 0)
				s.Append("opened urls: ").Append(string.Join(" ", EngineHost.OpenedUrls)).Append('\n');
			s.Append("buttons: ").Append(ButtonList()).Append('\n');
			return s.ToString();
		}

		/// <summary>Active, non-empty texts under root (not under skip), as " owner/name='text'".</summary>
		static string Texts(Transform root, Component skip)
		{
			var s = new StringBuilder();
			foreach (var go in Walk(root)) {
				if (!go.activeInHierarchy || skip != null && IsUnder(go.transform, skip.transform) || go.transform.parent != null && go.transform.parent.GetComponent<MapLevel>() != null)
					continue;
				var text = go.GetComponent<Text>();
				if (text == null || string.IsNullOrEmpty(text.text))
					continue;
				var parent = go.transform.parent;
				s.Append(' ').Append(parent != null && parent != root ? parent.gameObject.name + "/" : "").Append(go.name).Append("='").Append(text.text.Replace("\n", "\\n")).Append('\'');
			}
			return s.ToString();
		}

		/// <summary>The friends' avatars: the names of the friends at the level node an avatar stands by, or the avatars in the fog.</summary>
		static void LookMapFriends(MapController map, List<MapLevel> nodes, StringBuilder s)
		{
			var friends = (List<Friend>)typeof(MapController).GetField("friends", Any).GetValue(map);
			var spots = AllObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<UiMapFriend>()).Where(f => f != null)
				.Select(f => nodes.FirstOrDefault(n => (n.transform.position - f.transform.position).magnitude < 50f)?.level.index ?? 0).ToList();
			if (spots.Count > 0)
				s.Append("map friends:").Append(string.Join(";", spots.Distinct().Select(i => i == 0 ? " " + spots.Count(x => x == 0) + " in the fog"
					: " " + string.Join(", ", friends.Where(f => f.currLevelId == i).TakeLast(spots.Count(x => x == i)).Select(f => f.name)) + " at " + i))).Append('\n');
		}

		static void LookGame(GameController game, StringBuilder s)
		{
			var level = typeof(GameController).GetField("level", Any)?.GetValue(game) as Level;
			var state = typeof(GameController).GetField("gameState", Any)?.GetValue(game);
			if (level != null) {
				s.Append("level ").Append(level.index).Append(" (").Append(state).Append(") score ").Append((int)level.score)
					.Append(" stars at ").Append(level.scoreOneStar).Append('/').Append(level.scoreTwoStar).Append('/').Append(level.scoreThreeStar)
					.Append(" steps ").Append((int)level.steps);
				if (level.rule != null)
					s.Append(" rule ").Append(level.rule.RuleType).Append(Fields(level.rule));
				s.Append('\n');
				if (level.task != null)
					s.Append("task: ").Append(level.task.TaskType).Append(" '").Append(Safe(() => level.task.GetDescription())).Append('\'').Append(Fields(level.task)).Append('\n');
			}
			var grid = typeof(GameController).GetField("grid", Any)?.GetValue(game) as Grid;
			if (grid == null)
				return;
			s.Append("board (row 6 on top; a^ selected, a! target, a* freeze N, a# locked N, a4 limit, e energy, f flower, a? found by Find):\n");
			for (int r = Grid.CELL_ROW - 1; r >= 0; r--) {
				s.Append(r).Append(" |");
				for (int c = 0; c < Grid.CELL_COL; c++)
					s.Append(' ').Append(Chip(grid.GetChipObject(c, r)).PadRight(5));
				s.Append('\n');
			}
			s.Append("   ").Append(string.Concat(Enumerable.Range(0, Grid.CELL_COL).Select(c => " " + c.ToString().PadRight(5)))).Append('\n');
		}

		static string Safe(Func<string> f)
		{
			try { return f(); } catch (Exception e) { return "(" + e.GetType().Name + ")"; }
		}

		/// <summary>Public fields of a rule or task (its counters).</summary>
		static string Fields(object o)
		{
			return string.Concat(o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => {
				var v = f.GetValue(o);
				return " " + f.Name + "=" + (v is Array a ? "[" + string.Join(",", a.Cast<object>()) + "]" : v);
			}));
		}

		/// <summary>One cell: letter (with overlays) or chip type, then its status mark.</summary>
		static string Chip(ChipObject chip)
		{
			if (chip == null || chip.ChipBase == null)
				return ".";
			string s;
			switch (chip.ChipBase) {
			case LetterChipBase l:
				var letters = Wordbook.Instance.Letters;
				s = l.letterId >= 0 && l.letterId < letters.Length ? letters[l.letterId] : "?";
				if (l.freezeDegree > 0) s += "*" + l.freezeDegree;
				if (l.lockedDegree > 0) s += "#" + l.lockedDegree;
				if (l.letterLimit > 0) s += l.letterLimit;
				if (l.energy) s += "e";
				if (l.flower) s += "f";
				if ((typeof(ChipObject).GetField("spriteRenderer", Any)?.GetValue(chip) as SpriteRenderer)?.color == Config.COLOR_LETTER_FIND) s += "?";
				break;
			case BonusChipBase b:
				s = "B:" + b.bonusType.ToString().Substring(0, 3);
				break;
			case BatteryChipBase b:
				s = "Bat" + b.energyCount;
				break;
			case SwirlChipBase w:
				s = "Sw" + w.currWaitStep;
				break;
			default:
				s = chip.ChipType.ToString().Substring(0, 3);
				break;
			}
			switch (chip.ChipStatus) {
			case E_ChipStatus.Select: return s + "^";
			case E_ChipStatus.Target: return s + "!";
			case E_ChipStatus.Removed: return s + "x";
			default: return s;
			}
		}

		/// <summary>Lines that appeared (+) and went away (-).</summary>
		static string Diff(string before, string after)
		{
			var a = before.Split('\n').Where(l => l.Length > 0).ToList();
			var b = after.Split('\n').Where(l => l.Length > 0).ToList();
			var s = new StringBuilder();
			foreach (var l in a.Where(l => !b.Contains(l)))
				s.Append("- ").Append(l).Append('\n');
			foreach (var l in b.Where(l => !a.Contains(l)))
				s.Append("+ ").Append(l).Append('\n');
			return s.Length == 0 ? "(no change)\n" : s.ToString();
		}
	}
}
