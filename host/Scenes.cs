// Host: the scene builders (what each Unity scene file holds), registered with EngineHost.RegisterScene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	/// <summary>
	/// Each scene: its controllers (top-level objects, UI ones on a canvas) and the windows its WindowManager
	/// holds (those fetched with GetWindow on that scene's code paths, and those its controllers own).
	/// MainScene stays loaded under the screen scenes (SceneController loads them additively), so it keeps
	/// the camera and the event system; a scene loaded without them makes its own.
	/// </summary>
	public static class Scenes
	{
		class Spec
		{
			public string[] World = new string[0];
			public string[] Ui = new string[0];
			public string[] Windows = new string[0];
		}

		static readonly string[] Basic = { "ErrorWindow", "LoadingWindow", "MessageWindow" };
		static readonly string[] Screen = Basic.Concat(new[] { "ShopWindow", "FreeCoinsWindow", "SettingsWindow", "InviteFriendsWindow", "EnergyWindow" }).ToArray();

		static readonly Dictionary<string, Spec> All = new Dictionary<string, Spec> {
			["LoaderScene"] = new Spec { Ui = new[] { "LoaderContoller" }, Windows = Basic.Concat(new[] { "LanguageWindow" }).ToArray() },
			["MainScene"] = new Spec { World = new[] { "MainController" } },
			["MapScene"] = new Spec {
				Ui = new[] { "MapController", "MapInterface" },
				Windows = Screen.Concat(new[] { "LevelWindow", "SpinnerWindow", "PrizeWindow", "DailyQuestWindow", "StarterPackWindow", "RateWindow" }).ToArray(),
			},
			["GameScene"] = new Spec {
				World = new[] { "Grid", "GameController" },
				Ui = new[] { "GameInterface", "TutorialController" },
				Windows = Screen.Concat(new[] { "PauseWindow", "WinWindow", "LossWindow", "StepsWindow", "RowsWindow", "BoostWindow", "ManWindow" }).ToArray(),
			},
			["CartoonScene"] = new Spec { Ui = new[] { "CartoonController" }, Windows = Basic },
		};

		/// <summary>Where the board sits in the world (= screen): cells span x 162..558, y 332..758.</summary>
		public static readonly Vector3 BoardPosition = new Vector3(130f, 300f, 0f);

		public static void RegisterAll()
		{
			foreach (var name in All.Keys) {
				string scene = name;
				EngineHost.RegisterScene(scene, () => Build(scene));
			}
		}

		public static Type GameType(string name)
		{
			var t = Filler.GameAssembly.GetType(name);
			if (t == null)
				GameHost.Warn("no class " + name + " in the game");
			return t;
		}

		/// <summary>
		/// Builds one scene: every top-level object is made inactive, components are added and filled, then the
		/// objects are switched on in order (so Awake runs once everything is wired, as on a scene load).
		/// </summary>
		static void Build(string scene)
		{
			var spec = All[scene];
			var roots = new List<GameObject>();
			var registry = Filler.Registry;
			registry.Clear();

			GameObject Root(string name, bool ui)
			{
				var go = new GameObject(name);
				go.SetActive(false);
				if (ui)
					Filler.Add(go, typeof(RectTransform));
				roots.Add(go);
				return go;
			}

			if (Camera.main == null) {
				var camera = Root("Main Camera", false);
				camera.tag = "MainCamera";
				Filler.Add(camera, typeof(Camera));
				Filler.Add(camera, typeof(CameraController));
				Filler.Add(Root("EventSystem", false), typeof(EventSystem));
			}

			if (spec.Windows.Length > 0) {
				var canvas = Root("WindowManager", true);
				Filler.Add(canvas, typeof(Canvas));
				foreach (var w in spec.Windows.Select(GameType).Where(t => t != null))
					registry.Add(Filler.Add(Filler.NewChild(canvas.transform, w.Name).gameObject, w));
				registry.Add(Filler.Add(Filler.NewChild(canvas.transform, "UiTopBar").gameObject, typeof(UiTopBar)));
				var preloader = Filler.NewChild(canvas.transform, "UiPreloader").gameObject;
				preloader.SetActive(false);
				registry.Add(Filler.Add(preloader, typeof(UiPreloader)));
				var manager = (WindowManager)Filler.Add(canvas, typeof(WindowManager));
				typeof(WindowManager).GetField("windows", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.SetValue(manager, registry.OfType<Window>().ToArray());
				registry.Add(manager);
			}

			foreach (var (name, ui) in spec.World.Select(n => (n, false)).Concat(spec.Ui.Select(n => (n, true)))) {
				var type = GameType(name);
				if (type == null)
					continue;
				var go = Root(name, ui);
				if (ui)
					Filler.Add(go, typeof(Canvas));
				registry.Add(Filler.Add(go, type));
			}

			// The board and the chip container (the game controller's child) lie at the same place.
			foreach (var go in roots.Where(r => r.name == "Grid" || r.name == "GameController"))
				go.transform.position = BoardPosition;

			foreach (var c in registry.ToList())
				Filler.Fill(c);
			foreach (var c in roots.Select(r => r.GetComponent<CameraController>()).Where(c => c != null))
				Filler.Fill(c);

			foreach (var go in roots)
				go.SetActive(true);
		}
	}
}
