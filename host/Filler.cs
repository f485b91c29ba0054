// Host: fills the [SerializeField] fields of the project's components as Unity's serializer fills them from a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Generic reflection filler. A component field gets a child object named after the field (with the
	/// component of the field's type, filled in turn), Sprite/clip fields get blank assets, arrays are sized
	/// from one table, prefab fields get registered prefabs, and a Button is made for each public OnClick method.
	/// Objects of the scene that others refer to come from the registry (explicit wiring).
	/// </summary>
	public static class Filler
	{
		public const int MaxDepth = 6;
		public static readonly Assembly GameAssembly = typeof(GameController).Assembly;

		/// <summary>Array lengths by "Class.field" or "field" (arrays with an initializer keep its length).</summary>
		public static readonly Dictionary<string, int> Lengths = new Dictionary<string, int> {
			["letterRussianSprites"] = 32, ["letterEnglishSprites"] = 26, ["letterLimitSprites"] = 3,
			["freezeDegreeSprites"] = 4, ["lockedSprite"] = 4, ["layerSpriteRenderers"] = 5, ["layerGameObjects"] = 5,
			["bonusSprites"] = 3, ["animatorControllers"] = 3, ["battarySprites"] = 5, ["gradients"] = 2,
			["UiTask.sprites"] = 10, ["PrizeWindow.sprites"] = 11, ["boostSprites"] = (int)E_BoostType.Count, ["headerSprites"] = 5,
			["LevelWindow.starImages"] = 3, ["RateWindow.starImages"] = 5, ["uiBoosts"] = (int)E_BoostType.Count, ["manGameObjects"] = 4,
			["energyImages"] = 3, ["uiStars"] = 3, ["bgSprites"] = 1, ["uiLevelFriends"] = 3, ["starGameObjects"] = 3, ["chipPrefabs"] = (int)E_ChipType.Count,
		};

		/// <summary>Primitive values by "Class.field" or "field"; other primitives keep their defaults.</summary>
		public static readonly Dictionary<string, object> Values = new Dictionary<string, object> {
			["UiScore.scoreLineFactors"] = new float[] { 0.33f, 0.66f, 1f },
			["UiSlide.wait"] = 2f,
			["UiRotation.angle"] = -90f,
		};

		/// <summary>Animation curves as (time, value) pairs by field name; others are linear 0..1.</summary>
		public static readonly Dictionary<string, float[]> Curves = new Dictionary<string, float[]> {
			["chipBounceAnimationCurve"] = new float[] { 0f, 0f, 0.12f, 8f, 0.25f, -3f, 0.37f, 0f },
			["Bulet.animationCurve"] = new float[] { 0f, 0f, 0.5f, 20f, 1f, 0f },
		};

		/// <summary>Fields that are the component's own object (an Animator must sit beside the behaviour that gets its end events).</summary>
		static readonly HashSet<string> SelfFields = new HashSet<string> { "rectTransform", "animator", "button" };

		/// <summary>
		/// Where the Button of "Class.OnClickMethod" sits: a Button field (wired as it is) or an object (the
		/// button becomes its child, shown and hidden with it). '#' stands for the n-th button of an indexed method.
		/// Methods not listed get a child button of the component itself.
		/// </summary>
		static readonly Dictionary<string, string[]> ButtonAt = new Dictionary<string, string[]> {
			["MessageWindow.OnClickCancelButton"] = new[] { "leftButton" },
			["MessageWindow.OnClickOkButton"] = new[] { "rightButton", "centerButton" },
			["PauseWindow.OnClickHintButton"] = new[] { "hintButton" },
			["PauseWindow.OnClickUndoButton"] = new[] { "uiUndoButton.button" },
			["SettingsWindow.OnClickLogoutButton"] = new[] { "logoutVkButton", "logoutOkButton", "logoutFbButton" },
			["SettingsWindow.OnClickVkGroupButton"] = new[] { "linksVkGameObject" },
			["SettingsWindow.OnClickVkgamesButton"] = new[] { "linksVkGameObject" },
			["SettingsWindow.OnClickOkGroupButton"] = new[] { "linksOkGameObject" },
			["SettingsWindow.OnClickSiteButton"] = new[] { "linksFbGameObject" },
			["SettingsWindow.OnClickMiveviaButton"] = new[] { "linksFbGameObject" },
			["SpinnerWindow.OnClickAdsSpinButton"] = new[] { "spinAdsButton" },
			["SpinnerWindow.OnClickFreeSpinButton"] = new[] { "spinFreeButton" },
			["SpinnerWindow.OnClickStopButton"] = new[] { "stopButton" },
			["UiTovar.OnClickButton"] = new[] { "button" },
			["EnergyWindow.OnClickAdsButton"] = new[] { "adsButtonEnabled" },
			["FreeCoinsWindow.OnClickAdsButton"] = new[] { "adsButtonEnabled" },
			["RateWindow.OnClickOkButton"] = new[] { "okGameObject" },
			["RateWindow.OnClickStarButton"] = new[] { "starImages[#]" },
			["ShopWindow.OnClickRestoreButton"] = new[] { "restoreGameObject" },
			["UiFogWar.OnClickMoneyButton"] = new[] { "paidWorldGameObject" },
			["UiFogWar.OnClickCoinsButton"] = new[] { "paidWorldGameObject" },
			["CartoonController.OnClickContinueButton"] = new[] { "continueGameObject" },
			["MapInterface.OnClickLoginButton"] = new[] { "loginGameObject" },
			["GameInterface.OnClickBoostButton"] = new[] { "uiBoostPanel.uiBoosts[#]" },
			["GameInterface.OnClickBoostAdsButton"] = new[] { "uiBoostPanel.boostAdsGameObject" },
			["GameInterface.OnClickCancelBoostButton"] = new[] { "uiBoostPanel.blackoutGameObject" },
		};

		/// <summary>Objects that sit under another field's object ("Class.field" -> field), e.g. boost buttons inside the panel that hides them.</summary>
		static readonly Dictionary<string, string> Parents = new Dictionary<string, string> {
			["UiBoostPanel.uiBoosts"] = "boostsGameObject",
			["MapController.uiFogWar"] = "mapScrollRect.content",
			["UiFogWar.moneyButtonText"] = "paidWorldGameObject",
			["UiFogWar.coinsButtonText"] = "paidWorldGameObject",
		};

		/// <summary>Components on a child of a class's object that no field of it names ("Class" -> component classes).</summary>
		static readonly Dictionary<string, string[]> Parts = new Dictionary<string, string[]> {
			["SettingsWindow"] = new[] { "UiSettings" },
		};

		/// <summary>Argument ranges of OnClick methods taking one int (one button per value).</summary>
		static readonly Dictionary<string, int[]> IndexedButtons = new Dictionary<string, int[]> {
			["OnClickBoostButton"] = new[] { 0, 1, 2, 3 },
			["OnClickLanguageButton"] = new[] { 0, 1 },
			["OnClickStarButton"] = new[] { 1, 2, 3, 4, 5 },
		};

		static readonly Regex PrefabField = new Regex("Pr[ie]fabs?( \\d+)?$");

		/// <summary>Scene objects that fields of their type refer to (GameController, Grid, windows, top bar ...).</summary>
		public static readonly List<Component> Registry = new List<Component>();

		/// <summary>Prefab for a GameObject field whose name ends in "Prefab" (field name, element index).</summary>
		public static Func<string, int, GameObject> PrefabFor = (field, index) => null;

		/// <summary>Per-element hook for arrays: (owner, field name, index, element).</summary>
		public static Action<Component, string, int, object> OnElement = (owner, field, index, element) => { };

		// ---------------------------------------------------------------- fields

		public static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t.Assembly == GameAssembly; t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						yield return f;
				}
			}
		}

		static bool TryTable<T>(Dictionary<string, T> table, Component owner, FieldInfo f, out T value)
		{
			for (var t = owner.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
				if (table.TryGetValue(t.Name + "." + f.Name, out value))
					return true;
			return table.TryGetValue(f.Name, out value);
		}

		/// <summary>Fills every serialized field of a project component, then makes its buttons.</summary>
		public static void Fill(Component c, int depth = 0)
		{
			foreach (var f in SerializedFields(c.GetType())) {
				var ft = f.FieldType;
				var current = f.GetValue(c);
				if (typeof(UnityEngine.Object).IsAssignableFrom(ft)) {
					if (current as UnityEngine.Object != null)
						continue;
					var v = Make(c, f.Name, ft, depth, -1);
					if (v != null)
						f.SetValue(c, v);
				}
				else if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()) || ft == typeof(Gradient[])) {
					var old = current as Array;
					if (old != null && old.Cast<object>().Any(e => e as UnityEngine.Object != null || e is Gradient))
						continue;
					int n = TryTable(Lengths, c, f, out var len) ? len : old != null ? old.Length : 0;
					var array = Array.CreateInstance(ft.GetElementType(), n);
					for (int i = 0; i < n; i++) {
						object element = ft == typeof(Gradient[]) ? (object)new Gradient() : Make(c, f.Name + " " + i, ft.GetElementType(), depth, i);
						array.SetValue(element, i);
						OnElement(c, f.Name, i, element);
					}
					f.SetValue(c, array);
				}
				else if (ft == typeof(AnimationCurve)) {
					if (current == null)
						f.SetValue(c, Curve(TryTable(Curves, c, f, out var keys) ? keys : new float[] { 0f, 0f, 1f, 1f }));
				}
				else if (ft == typeof(Gradient)) {
					if (current == null)
						f.SetValue(c, new Gradient());
				}
				else if (TryTable(Values, c, f, out var value)) {
					f.SetValue(c, value);
				}
			}
			foreach (var f in SerializedFields(c.GetType()))
				if (TryTable(Parents, c, f, out var parentPath) && Resolve(c, parentPath) is UnityEngine.Object parent)
					foreach (var o in f.GetValue(c) is Array a ? a.Cast<Component>() : new[] { f.GetValue(c) as Component })
						o?.transform.SetParent(parent is GameObject g ? g.transform : ((Component)parent).transform, false);
			if (Parts.TryGetValue(c.GetType().Name, out var parts))
				foreach (var part in parts)
					AddFilled(NewChild(c.transform, part).gameObject, Scenes.GameType(part), depth + 1);
			MakeButtons(c);
			WireValueChanged(c);
		}

		static AnimationCurve Curve(float[] pairs)
		{
			var keys = new Keyframe[pairs.Length / 2];
			for (int i = 0; i < keys.Length; i++)
				keys[i] = new Keyframe(pairs[2 * i], pairs[2 * i + 1]);
			return new AnimationCurve(keys);
		}

		/// <summary>Makes the value of one Object field (or array element) of owner.</summary>
		static UnityEngine.Object Make(Component owner, string name, Type type, int depth, int index)
		{
			if (type.Assembly == GameAssembly) {
				var registered = Registry.FirstOrDefault(r => r != null && type.IsInstanceOfType(r) && r != owner);
				if (registered != null)
					return registered;
			}
			if (type == typeof(GameObject)) {
				if (PrefabField.IsMatch(name))
					return PrefabFor(Regex.Replace(name, " \\d+$", ""), index);
				return NewChild(owner.transform, name).gameObject;
			}
			if (typeof(Component).IsAssignableFrom(type)) {
				if (type.IsAbstract)
					return null;
				var go = SelfFields.Contains(name) ? owner.gameObject : NewChild(owner.transform, name).gameObject;
				return AddFilled(go, type, depth + 1);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				return type.IsAbstract ? null : (UnityEngine.Object)Activator.CreateInstance(type, true);
			return Blank(type, name);
		}

		/// <summary>A blank asset (Sprite, AudioClip, Texture, RuntimeAnimatorController ...) named after the field.</summary>
		public static UnityEngine.Object Blank(Type type, string name)
		{
			UnityEngine.Object o;
			if (type == typeof(Sprite))
				o = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(AudioClip))
				o = AudioClip.Create(name, 44100, 1, 44100, false);
			else if (type == typeof(Texture) || type == typeof(Texture2D))
				o = new Texture2D(100, 100);
			else if (type.IsAbstract)
				return null;
			else
				o = (UnityEngine.Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// ---------------------------------------------------------------- objects

		/// <summary>A child object; it gets a RectTransform when its parent is a UI object.</summary>
		public static Transform NewChild(Transform parent, string name)
		{
			var go = new GameObject(name);
			if (parent != null && Get<RectTransform>(parent.gameObject) != null)
				Add(go, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go.transform;
		}

		public static T Get<T>(GameObject go) where T : Component => go.GetComponent<T>();

		static readonly MethodInfo AddGeneric = typeof(GameObject).GetMethods().First(m => m.Name == "AddComponent" && m.IsGenericMethod);
		static readonly MethodInfo GetGeneric = typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethod && m.GetParameters().Length == 0);

		public static Component GetComponentOfType(GameObject go, Type type) => (Component)GetGeneric.MakeGenericMethod(type).Invoke(go, null);

		/// <summary>Returns the object's component of that type, adding it when missing.</summary>
		public static Component Add(GameObject go, Type type)
		{
			if (type == typeof(Transform))
				return go.transform;
			var c = GetComponentOfType(go, type);
			if (c != null)
				return c;
			try {
				c = (Component)AddGeneric.MakeGenericMethod(type).Invoke(go, null);
			}
			catch (TargetInvocationException e) {
				throw e.InnerException ?? e;
			}
			Setup(c);
			return c;
		}

		/// <summary>Adds a component, fills it when it is one of the project's, and sets up engine widgets.</summary>
		public static Component AddFilled(GameObject go, Type type, int depth = 0)
		{
			var c = Add(go, type);
			if (type.Assembly == GameAssembly && depth <= MaxDepth)
				Fill(c, depth);
			return c;
		}

		/// <summary>What the editor gives a new widget: a label in a button, a sprite in an image, a viewport and content in a scroll view; windows start hidden.</summary>
		static void Setup(Component c)
		{
			if (c is Button button) {
				if (button.GetComponentInChildren<Text>() == null)
					Add(NewChild(button.transform, "Text").gameObject, typeof(Text));
			}
			else if (c is ScrollRect scroll) {
				var viewport = NewChild(scroll.transform, "Viewport");
				scroll.viewport = (RectTransform)Add(viewport.gameObject, typeof(RectTransform));
				scroll.content = (RectTransform)Add(NewChild(viewport, "Content").gameObject, typeof(RectTransform));
			}
			else if (c is Image image) {
				// An image placed in a scene shows a sprite (UiTask keeps the scene's one for the task types it has no icon for).
				image.sprite = (Sprite)Blank(typeof(Sprite), c.gameObject.name);
			}
			else if (c is Window || c is UiTopBar) {
				int layer = LayerMask.NameToLayer("Window");
				if (layer >= 0)
					c.gameObject.layer = layer;
				if (c is Window)
					c.gameObject.SetActive(false);
			}
		}

		// ---------------------------------------------------------------- buttons

		/// <summary>A Button for each public OnClick method of the component, wired with onClick.AddListener.</summary>
		static void MakeButtons(Component c)
		{
			foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
				if (!m.Name.StartsWith("OnClick") || m.DeclaringType.Assembly != GameAssembly || m.ReturnType != typeof(void) || m.IsDefined(typeof(ContextMenu), true))
					continue;
				var ps = m.GetParameters();
				int[] args;
				if (ps.Length == 0)
					args = new[] { int.MinValue };
				else if (ps.Length == 1 && ps[0].ParameterType == typeof(int) && IndexedButtons.TryGetValue(m.Name, out args)) { }
				else
					continue;
				string[] places = null;
				for (var t = c.GetType(); places == null && t != null && t.Assembly == GameAssembly; t = t.BaseType)
					ButtonAt.TryGetValue(t.Name + "." + m.Name, out places);
				for (int n = 0; n < args.Length; n++) {
					int arg = args[n];
					string label = arg == int.MinValue ? m.Name : m.Name + " " + arg;
					foreach (var place in places ?? new[] { "" }) {
						var target = place == "" ? c.gameObject : Resolve(c, place.Replace("#", n.ToString()));
						if (target == null) {
							GameHost.Warn("no place " + place + " for " + c.GetType().Name + "." + label);
							continue;
						}
						var b = target as Button;
						if (b == null) {
							var parent = target is GameObject g ? g.transform : ((Component)target).transform;
							b = (Button)Add(NewChild(parent, label).gameObject, typeof(Button));
						}
						var click = b.gameObject.AddComponent<Click>();
						click.Set(c, m.Name, arg, label);
					}
				}
			}
		}

		/// <summary>Follows a path of fields from a component: "a.b", "a[2]".</summary>
		static UnityEngine.Object Resolve(Component c, string path)
		{
			object cur = c;
			foreach (var part in path.Split('.')) {
				var m = Regex.Match(part, "^(\\w+)(?:\\[(\\d+)\\])?$");
				if (cur == null)
					return null;
				var f = SerializedFields(cur.GetType()).FirstOrDefault(x => x.Name == m.Groups[1].Value);
				cur = f != null ? f.GetValue(cur) : cur.GetType().GetProperty(m.Groups[1].Value)?.GetValue(cur);
				if (m.Groups[2].Success)
					cur = (cur as Array)?.GetValue(int.Parse(m.Groups[2].Value));
			}
			if (cur is Component comp && !(cur is Button) && comp.GetType().Assembly == GameAssembly)
				return comp.gameObject;
			return cur as UnityEngine.Object;
		}

		/// <summary>A public method On{Field}ValueChanged(T) listens to that field's onValueChanged (as wired in the editor).</summary>
		static void WireValueChanged(Component c)
		{
			foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)) {
				var match = Regex.Match(m.Name, "^On(\\w+)ValueChanged$");
				if (!match.Success || m.GetParameters().Length != 1)
					continue;
				string fieldName = char.ToLowerInvariant(match.Groups[1].Value[0]) + match.Groups[1].Value.Substring(1);
				var f = SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == fieldName);
				var widget = f?.GetValue(c);
				var ev = widget?.GetType().GetProperty("onValueChanged")?.GetValue(widget) ?? widget?.GetType().GetField("onValueChanged")?.GetValue(widget);
				var add = ev?.GetType().GetMethod("AddListener");
				if (add == null)
					continue;
				add.Invoke(ev, new object[] { Delegate.CreateDelegate(add.GetParameters()[0].ParameterType, c, m) });
			}
		}
	}

	/// <summary>
	/// A button's editor-made (persistent) call: target, method and argument are serialized, so a copy made by
	/// Instantiate calls its own copy of the target; on Awake it adds the call with onClick.AddListener.
	/// </summary>
	public class Click : MonoBehaviour
	{
		[SerializeField] Component target;
		[SerializeField] string method;
		[SerializeField] int argument;
		[SerializeField] string label;

		public string Label => label;

		public void Set(Component target, string method, int argument, string label)
		{
			this.target = target;
			this.method = method;
			this.argument = argument;
			this.label = label;
		}

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(Call);
		}

		void Call()
		{
			var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(x => x.Name == method && x.GetParameters().Length == (argument == int.MinValue ? 0 : 1));
			try {
				m.Invoke(target, argument == int.MinValue ? null : new object[] { argument });
			}
			catch (TargetInvocationException e) {
				// As in Unity, an exception in a click handler is logged and the frame goes on.
				Debug.LogError((e.InnerException ?? e).ToString());
			}
		}
	}
}
