/*
 * Builds each level's scene in code, along with the prefabs those scenes use, out of the project's
 * controllers, widgets and UI events. RegisterPrefabs has to run before any builder, because
 * MainMenu, Game and BackupBody fetch registered prefabs by name through Prefab. Each builder
 * makes objects with Go and the helpers at the end, fills in the controllers' fields, and wires
 * buttons, sliders and toggles to lambdas that call the controllers only when the event fires.
 * Game hands its controllers on to Tutorial for level 2 only. ClickTarget and ClickBlocker are
 * read by Player's click handling: the first routes a prefab's click to a script by method name,
 * the second decides which objects a blocker covers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the engine's scene files and prefabs hold: one builder per level of the build list, made
/// of the project's own components with their inspector fields set and their UI events wired.
/// Art is a blank placeholder.
/// </summary>
static class Levels
{
	// The body-selection buttons, the prefab each places and its size class; the asteroids share
	// a button.
	static readonly string[] Buttons = { "Star", "Gas Giant", "Rocky Planet", "Moon", "Satellite", "Missile", "Asteroids", "Black Hole", "Wormhole" };
	/// <summary>
	/// The first nine entries are indexed in step with Buttons and Classes, so button i places
	/// Bodies[i] with size class Classes[i]; "Asteroids" therefore places "Asteroid 1" as a
	/// Satellite. The last two entries get prefabs but no button, and the game scene takes them
	/// directly as Asteroid2 and Asteroid3.
	/// </summary>
	static readonly string[] Bodies = { "Star - Orange", "Gas Giant", "Rocky Planet", "Moon", "Satellite 7", "Missile", "Asteroid 1", "Black Hole", "Wormhole", "Asteroid 2", "Asteroid 3" };
	/// <summary>
	/// Must keep the length and order of Buttons, since Game reads all three arrays with the same
	/// index up to Buttons.Length.
	/// </summary>
	static readonly BodySizeClass[] Classes = { BodySizeClass.Star, BodySizeClass.GasGiant, BodySizeClass.RockyPlanet, BodySizeClass.Moon, BodySizeClass.Satellite, BodySizeClass.Satellite, BodySizeClass.Satellite, BodySizeClass.BlackHole, BodySizeClass.WormHole };

	#region Prefabs
	/// <summary>
	/// Must run before any level is built, because the builders and BackupBody look these prefabs
	/// up by name. Every root here is built inactive and only handed to Register once its children
	/// and fields are in place.
	/// </summary>
	public static void RegisterPrefabs()
	{
		// One prefab per Bodies entry, including the two asteroids that have no selection button.
		foreach (string name in Bodies)
			Register(Body(name));

		// The explosion root stays inactive while its two particle children are added; BackupBody
		// gives each body its own copy.
		GameObject explosion = Go("Explosion", null, false);
		Go("Fire", explosion).AddComponent<ParticleSystem>();
		Go("Debris", explosion).AddComponent<ParticleSystem>();
		Register(explosion);

		// The saved-game card: a tap on it loads the game, its Delete button asks to delete it.
		GameObject card = Ui("Saved Game", null, 220, 200, false);
		SavedGameInstance save = card.AddComponent<SavedGameInstance>();
		save.SaveNameText = Label(card, "Name", "");
		save.DateTimeText = Label(card, "Date", "");
		save.ObjectCountText = Label(card, "Object Count", "");
		save.ScreenshotImage = Picture(card, "Screenshot");
		// The screenshot starts with alpha 0, fully transparent.
		save.ScreenshotImage.color = new Color(1, 1, 1, 0);
		// Wire gives the card a ClickTarget. Player.Click walks up from a clicked child such as
		// the Name label to this handler, but a click on Delete stops at Delete's own ClickTarget
		// first, so it asks to delete without also loading.
		Wire(card, save, "LoadGame");
		Wire(Go("Delete", card), save, "DeleteGame");
		Register(card);

		// A quality-list row of zero width and height 30; its highlight starts hidden and its
		// label empty.
		GameObject row = Ui("Quality Option", null, 0, 30, false);
		StringSelection selection = row.AddComponent<StringSelection>();
		selection.SelectionBackground = Picture(row, "Highlight");
		selection.SelectionBackground.gameObject.SetActive(false);
		selection.SelectionText = Label(row, "Label", "");
		Register(row);
	}

	/// <summary>
	/// Built inactive, so its scripts get no messages, then made a prefab that clones active.
	/// </summary>
	static void Register(GameObject prefab)
	{
		Resources.Register(prefab.name, prefab);
		prefab.SetActive(true);
	}

	/// <summary>
	/// Builds one inactive body prefab: a trigger sphere of radius 0.5 with a Standard-shader
	/// material, plus at most one behaviour chosen by name.
	/// </summary>
	static GameObject Body(string name)
	{
		GameObject body = Go(name, null, false);
		SphereCollider collider = body.AddComponent<SphereCollider>();
		collider.isTrigger = true;
		collider.radius = 0.5f;
		body.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
		// Checked in order; StartsWith catches all three asteroid prefabs, and the star, planets,
		// moon and satellite match no branch, so they keep only collider and renderer.
		if (name == "Black Hole")
			body.AddComponent<BlackHoleBehaviour>();
		else if (name == "Wormhole")
			body.AddComponent<WormholeBehaviour>();
		else if (name.StartsWith("Asteroid"))
			body.AddComponent<AsteroidBehaviour>();
		else if (name == "Missile")
		{
			// Only the missile gets an exhaust particle child, with ParticleSystemDisabler on the
			// root beside it.
			body.AddComponent<ParticleSystemDisabler>();
			Go("Exhaust", body).AddComponent<ParticleSystem>();
		}
		return body;
	}

	/// <summary>
	/// Looks up a prefab registered by RegisterPrefabs; the as-cast gives null when the stored
	/// object is not a GameObject.
	/// </summary>
	static GameObject Prefab(string name)
	{
		return Resources.Load(name, typeof(GameObject)) as GameObject;
	}
	#endregion

	#region Level 0: main menu
	/// <summary>
	/// Main menu: a tagged camera, the menu and audio controllers, one canvas holding the main,
	/// load and loading screens, a raycast blocker, the settings controller, and a popup controller
	/// with its delete and settings popups.
	/// </summary>
	public static void MainMenu()
	{
		Camera camera = Go("Menu Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		MainMenuSceneController menu = Go("Menu").AddComponent<MainMenuSceneController>();
		MainMenuAudioController audio = Go("Menu Audio").AddComponent<MainMenuAudioController>();
		// Both audio sources are children of the audio controller's object, one for the music and
		// one for the select sound.
		audio.music = Go("Music", audio.gameObject).AddComponent<AudioSource>();
		audio.select = Go("Select", audio.gameObject).AddComponent<AudioSource>();
		menu.AudioController = audio;
		menu.cam = camera;
		menu.SavedGameInstance = Prefab("Saved Game");

		// Panel fills menu.anim through its out parameter, so the menu controller gets the
		// canvas's own Animator.
		GameObject canvas = Panel("Menu Canvas", null, out menu.anim);
		GameObject main = Go("Main Menu Screen", canvas);
		// The first three buttons play the select sound before acting; the last two on this screen
		// call the menu directly, with no sound.
		Button(main, "New Game", () => { audio.PlaySelectSound(); menu.NewGame(); });
		Button(main, "Tutorial", () => { audio.PlaySelectSound(); menu.Tutorial(); });
		Button(main, "Load Game", () => { audio.PlaySelectSound(); menu.MainMenuToLoadGame(); });
		// Created here so it sits among its sibling buttons, but its Button is added further down,
		// once the settings controller exists.
		GameObject settingsButton = Go("Settings", main);
		Button(main, "Facebook", menu.OpenFacebook);
		Button(main, "Exit", menu.Exit);

		GameObject load = Go("Load Game Screen", canvas);
		menu.SavedGamesContainer = Ui("Saved Games", load, 0, 200);
		menu.NoSavedGamesText = Label(load, "No Saved Games", "No saved games").gameObject;
		Button(load, "Back", () => { audio.PlaySelectSound(); menu.LoadGameToMainMenu(); });

		GameObject loading = Go("Loading Screen", canvas);
		Label(loading, "Loading", "Loading...");
		menu.loader = Go("Progress", loading).AddComponent<ProgressBar>();
		// The fill is a zero-sized RectTransform child of the progress bar, given to it as its
		// foreground.
		menu.loader.foreground = Ui("Progress Fill", menu.loader.gameObject, 0, 0).GetComponent<RectTransform>();

		// A Canvas with a ClickBlocker that has neither Area nor Above: while it is active,
		// Blocked reports every object under any canvas as behind it.
		menu.RaycastBlocker = Go("Raycast Blocker").AddComponent<Canvas>();
		menu.RaycastBlocker.gameObject.AddComponent<ClickBlocker>();

		// The settings controller sits outside the popup container, so it loads the stored
		// settings at start even though the container starts hidden.
		SettingsController settings = Go("Preferences").AddComponent<SettingsController>();
		settings.AudioController = audio;
		// The lambda reads menu.PopupController at click time, not now; it is assigned just below,
		// before any click can happen. A click shows the settings popup first and then calls
		// OnOpenSettingsMenu.
		Button(settingsButton, null, () => { audio.PlaySelectSound(); menu.PopupController.ShowSettingsPopup(); settings.OnOpenSettingsMenu(); });

		MainMenuPopupController popups = Go("Popups").AddComponent<MainMenuPopupController>();
		menu.PopupController = popups;
		// The popup container is a canvas with its own animator under the popup controller's
		// object, and it gets a dimmer child.
		popups.PopupContainer = Panel("Popup Container", popups.gameObject, out popups.PopupAnimator);
		popups.Dimmer = Dimmer(popups.PopupContainer);

		// Both popups start inactive inside the container.
		popups.DeletePopup = Go("Delete Popup", popups.PopupContainer, false);
		DeletePopupBehaviour delete = popups.DeletePopup.AddComponent<DeletePopupBehaviour>();
		delete.SceneController = menu;
		popups.DeletePopupBehaviour = delete;
		Label(popups.DeletePopup, "Delete Question", "Delete this saved game?");
		// Confirm deletes before hiding the dialog; Cancel only hides it.
		Button(popups.DeletePopup, "Confirm Delete", () => { delete.DeleteFile(); popups.HideConfirmDeleteDialog(); });
		Button(popups.DeletePopup, "Cancel Delete", popups.HideConfirmDeleteDialog);

		popups.SettingsPopup = Go("Settings Popup", popups.PopupContainer, false);
		// On a 0 to 1 range, music starts at full volume and effects at 0.5; the start values are
		// set before the listeners are added.
		settings.MusicSlider = Slider(popups.SettingsPopup, "Music Volume", 0, 1, 1, settings.SetMusicVolume);
		settings.SfxSlider = Slider(popups.SettingsPopup, "Effects Volume", 0, 1, 0.5f, settings.SetSfxVolume);
		// No click action: the switch only flips and calls SetExpertMode through its onToggle
		// event.
		settings.ExpertModeSwitch = Switch(popups.SettingsPopup, "Expert Mode", false, settings.SetExpertMode, null);
		// Three quality options, Low by default and three shown at once; the list is an inactive
		// ScrollRect holding a zero-sized rows container, with rows made from the Quality Option
		// prefab.
		StringSelector quality = Go("Quality", popups.SettingsPopup).AddComponent<StringSelector>();
		quality.Options = new[] { "Low", "Medium", "High" };
		quality.DefaultOption = "Low";
		quality.DisplayNumber = 3;
		quality.SelectionPrefab = Prefab("Quality Option");
		quality.SelectedOptionText = Label(quality.gameObject, "Quality Text", "Low");
		quality.OptionsScrollRect = Go("Quality Options", quality.gameObject, false).AddComponent<ScrollRect>();
		quality.OptionsContainer = Ui("Quality Rows", quality.OptionsScrollRect.gameObject, 0, 0).GetComponent<RectTransform>();
		// The event object is created here so that AddListener has one to add SetQuality to.
		quality.OnValueChanged = new OnValueChanged();
		quality.OnValueChanged.AddListener(settings.SetQuality);
		settings.QualitySelector = quality;
		Button(popups.SettingsPopup, "Close Settings", () => { audio.PlaySelectSound(); popups.HideSettingsPopup(); });
	}
	#endregion

	#region Levels 1 and 2: game and tutorial
	/// <summary>
	/// Builds level 1, or level 2 when tutorial is true: HUD, body selection, settings and save
	/// screens, popups, statistics, cameras and the controllers, then cross-wires them.
	/// </summary>
	public static void Game(bool tutorial)
	{
		// All start null because the UI lambdas below capture these variables before the
		// controllers exist; each lambda reads them only when its event fires, after the
		// assignments further down.
		GameSceneController game = null;
		GameSceneUIController ui = null;
		GameSceneAudioController audio = null;
		GameSceneGraphicsController graphics = null;
		GameScenePhysicsController physics = null;
		GameSceneInputController input = null;
		PopupController popups = null;
		GameObject statistics = null;

		// The universe light, which the UI camera's LightHider is given further down.
		Light universeLight = Go("Universe Light").AddComponent<Light>();

		// The panels come first, so the selectors have started when the input controller reads
		// them in its Start.
		GameSceneHudUIController hud = Go("HUD").AddComponent<GameSceneHudUIController>();
		hud.HudCanvas = hud.gameObject.AddComponent<Canvas>();
		hud.HudAnimator = hud.gameObject.AddComponent<Animator>();
		Button(hud.gameObject, "Bodies", () => { audio.PlaySelectSound(); ui.ShowBodySelectionUI(); });
		hud.NextBodyVisualizerParent = Go("Next Body", hud.gameObject).transform;
		// GetComponent runs at click time because ToolToggleBehaviour is added only after Switch
		// returns. A tap flips the switch, whose onToggle plays the on or off sound, and then runs
		// ToggleTool.
		hud.ToolToggle = Switch(hud.gameObject, "Tool", true, on => audio.PlayToggleSound(on), () => hud.ToolToggle.GetComponent<ToolToggleBehaviour>().ToggleTool());
		ToolToggleBehaviour tool = hud.ToolToggle.gameObject.AddComponent<ToolToggleBehaviour>();
		tool.toggle = hud.ToolToggle;
		// Same pattern as the tool switch, for the movement mode.
		hud.MovementToggle = Switch(hud.gameObject, "Movement", true, on => audio.PlayToggleSound(on), () => hud.MovementToggle.GetComponent<MovementToggleBehaviour>().Toggle());
		MovementToggleBehaviour movement = hud.MovementToggle.gameObject.AddComponent<MovementToggleBehaviour>();
		movement.MovementToggle = hud.MovementToggle;
		// A click presses, points and releases at once: the follow area goes under the pointer first.
		GameObject follow = Button(hud.gameObject, "Follow", () => { input.OnFollowPress(); input.UpdateFollow(UnityEngine.Input.mousePosition, -1); input.OnFollowRelease(); }).gameObject;
		hud.FollowEnabledImage = Picture(follow, "Following");
		hud.FollowEnabledImage.enabled = false;
		hud.FollowOverlayImage = Picture(hud.gameObject, "Follow Overlay");
		hud.FollowOverlayImage.enabled = false;
		Button(hud.gameObject, "Unfollow", () => input.UnfollowBody());
		Button(hud.gameObject, "Cycle", () => game.CycleObjects());
		// 3D view starts on and the grid off; neither toggle is kept in a field.
		Toggle(hud.gameObject, "3D View", true, on => game.SetTo3D(on));
		Toggle(hud.gameObject, "Grid", false, on => graphics.SetShowGrid(on));
		// Time runs from 0 to 10 and starts at 1, matching physics.TimeMultiplier and the x1.0
		// label.
		Slider(hud.gameObject, "Time", 0, 10, 1, value => physics.SetTimeMultiplier(value));
		hud.TimeSliderValueLabel = Label(hud.gameObject, "Time Label", "x1.0");
		Button(hud.gameObject, "Settings", () => { audio.PlaySelectSound(); ui.ShowSettingsUI(); });
		Button(hud.gameObject, "Save", () => { audio.PlaySelectSound(); ui.ShowSaveGameUI(); });
		Button(hud.gameObject, "Quicksave", () => { audio.PlaySelectSound(); game.Quicksave(); });
		// Quickload plays the rewind sound rather than the select sound.
		Button(hud.gameObject, "Quickload", () => { audio.PlayRewindSound(); game.Quickload(); });
		// These two only open a confirm popup; the action itself runs from that popup's Confirm
		// button.
		Button(hud.gameObject, "Menu", () => popups.ShowConfirmBackToMenuDialog());
		Button(hud.gameObject, "Website", () => popups.ShowConfirmVisitWebsiteDialog());
		// Starts inactive, with a CanvasGroup whose alpha Describe reports.
		hud.SavedGameConfirmation = Go("Saved Confirmation", hud.gameObject, false).AddComponent<CanvasGroup>();
		Label(hud.SavedGameConfirmation.gameObject, "Saved Text", "Game saved");

		GameSceneBodySelectionUIController selection = Go("Body Selection").AddComponent<GameSceneBodySelectionUIController>();
		// With a null name, Panel puts the canvas and animator on the controller's own object, so
		// disabling that canvas makes OnScreen reject every control on the screen.
		selection.BodySelectionCanvas = Panel(null, selection.gameObject, out selection.BodySelectionAnimator).GetComponent<Canvas>();
		selection.BodySelectionLight = Go("Body Selection Light").AddComponent<Light>();
		selection.BodySelectionLight.enabled = false;
		GameObject highlight = Go("Selection Highlight", selection.gameObject);
		BodySelectionBehaviour[] choices = new BodySelectionBehaviour[Buttons.Length];
		// One child per Buttons entry, named as its button; each gets the prefab name and size
		// class at the same index and the one shared highlight object.
		for (int i = 0; i < Buttons.Length; i++)
		{
			// BodySelectionBehaviour wires its own button in Start.
			GameObject choice = Go(Buttons[i], selection.gameObject);
			choice.AddComponent<Button>();
			choices[i] = choice.AddComponent<BodySelectionBehaviour>();
			choices[i].PrefabName = Bodies[i];
			choices[i].SizeClass = Classes[i];
			choices[i].SelectionHighlighter = highlight;
		}
		// Mass runs from 1,000,000 to 10,000,000 and starts at the minimum. Plus and minus pass
		// the int value, and finishing an edit passes the typed text, both to the input
		// controller.
		selection.MassSelector = Selector(selection.gameObject, "Mass", 1000000, 10000000, 1000000, out selection.MassSelectorInput,
			mass => input.SetNextBodyMass(mass), text => input.SetNextBodyMass(text));
		// An inactive child of the mass selector whose ClickBlocker Area is the selector itself,
		// so once active it covers the selector's input, its plus and minus buttons, and itself.
		selection.MassSelectorDisabler = Go("Mass Lock", selection.MassSelector.gameObject, false);
		selection.MassSelectorDisabler.AddComponent<ClickBlocker>().Area = selection.MassSelector.gameObject;
		// RPM runs from 0 to 100 and starts at 5.
		selection.RPMSelector = Selector(selection.gameObject, "RPM", 0, 100, 5, out selection.RPMSelectorInput,
			rpm => input.SetNextBodyRPM(rpm), text => input.SetNextBodyRPM(text));
		// Fixed is kept in a field and Repulsive is not; both start off.
		selection.IsFixedToggle = Toggle(selection.gameObject, "Fixed", false, on => input.SetNextBodyIsFixed(on));
		Toggle(selection.gameObject, "Repulsive", false, on => input.SetNextBodyIsRepulsive(on));
		Button(selection.gameObject, "Clear Universe", () => popups.ShowConfirmClearUniverseDialog());
		Button(selection.gameObject, "Accept", () => { audio.PlaySelectSound(); ui.ShowHudUI(); });

		GameSceneSettingsUIController settings = Go("Settings Screen").AddComponent<GameSceneSettingsUIController>();
		settings.SettingsCanvas = Panel(null, settings.gameObject, out settings.SettingsAnimator).GetComponent<Canvas>();
		// Volumes as in the main menu; ambient light runs 0 to 8 from 1, and the gravity
		// adjustment runs -0.04 to 0.2 from 0.
		settings.MusicVolumeSlider = Slider(settings.gameObject, "Music Volume", 0, 1, 1, value => audio.SetMusicVolume(value));
		settings.SfxVolumeSlider = Slider(settings.gameObject, "Effects Volume", 0, 1, 0.5f, value => audio.SetSFXVolume(value));
		settings.AmbientLightSlider = Slider(settings.gameObject, "Ambient Light", 0, 8, 1, value => graphics.SetAmbientLightIntensity(value));
		settings.DrawPathsToggle = Toggle(settings.gameObject, "Draw Paths", false, on => game.SetDrawPaths(on));
		// Turns the inactive Statistics root on or off; statistics is assigned further down,
		// before any toggle can fire.
		settings.DrawStatsToggle = Toggle(settings.gameObject, "Show Statistics", false, on => statistics.SetActive(on));
		Slider(settings.gameObject, "Gravity", -0.04f, 0.2f, 0, value => physics.SetGravitationalConstantAdjustment(value));
		Toggle(settings.gameObject, "Collisions", true, on => physics.SetCollisionsEnabled(on));
		// Closing saves the settings before returning to the HUD.
		Button(settings.gameObject, "Close Settings", () => { audio.PlaySelectSound(); game.SaveSettings(); ui.ShowHudUI(); });

		GameSceneSaveUIController save = Go("Save Screen").AddComponent<GameSceneSaveUIController>();
		save.SaveGameCanvas = Panel(null, save.gameObject, out save.SaveGameCanvasAnimator).GetComponent<Canvas>();
		// The save name field starts as My Universe and has no end-edit listener.
		save.SaveGameName = Input(save.gameObject, "Save Name", "My Universe", null);
		Button(save.gameObject, "Save Now", () => { audio.PlaySelectSound(); save.OnSaveGamePress(); });
		Button(save.gameObject, "Cancel Save", () => { audio.PlaySelectSound(); ui.ShowHudUI(); });

		// Assigning the captured popups variable here is what lets the HUD and selection buttons
		// above reach the dialogs.
		popups = Go("Popups").AddComponent<PopupController>();
		popups.PopupContainer = Panel("Popup Container", popups.gameObject, out popups.PopupAnimator);
		popups.Dimmer = Dimmer(popups.PopupContainer);
		// Popup names the objects "Menu Popup", "Confirm Menu" and "Cancel Menu", and so on.
		// Confirming back-to-menu does not hide the popup, while the other three hide it after
		// acting, and overwrite also returns to the HUD.
		popups.backToMenuPopup = Popup(popups.PopupContainer, "Menu", "Back to the main menu?", () => game.BackToMenu(), popups.HideConfirmBackToMenuDialog);
		popups.clearUniversePopup = Popup(popups.PopupContainer, "Clear", "Clear the universe?", () => { physics.ClearUniverse(); popups.HideConfirmClearUniverseDialog(); }, popups.HideConfirmClearUniverseDialog);
		popups.websitePopup = Popup(popups.PopupContainer, "Website", "Visit the website?", () => { game.GoToZalraLinWebsite(); popups.HideConfirmVisitWebsiteDialog(); }, popups.HideConfirmVisitWebsiteDialog);
		popups.overwritePopup = Popup(popups.PopupContainer, "Overwrite", "Overwrite the saved game?", () => { save.SaveGame(); popups.HideConfirmOverwriteDialog(); ui.ShowHudUI(); }, popups.HideConfirmOverwriteDialog);

		// Statistics starts inactive, and each label holds only its prefix text to begin with.
		statistics = Go("Statistics", null, false);
		StatisticsController stats = statistics.AddComponent<StatisticsController>();
		stats.FramesPerSecond = Label(statistics, "FPS", "FPS: ");
		stats.ObjectCount = Label(statistics, "Object Count", "Objects: ");
		stats.TimeMultiplier = Label(statistics, "Time Multiplier", "Time: x");
		stats.AmbientLightIntensity = Label(statistics, "Ambient Intensity", "Ambient: ");
		stats.GravityAlgorithmText = Label(statistics, "Gravity Algorithm", "Gravity: ");

		// Cameras: the main one (tagged, with its controller and line renderers), the lens camera
		// that follows it, and the UI camera that must not be lit by the universe's light.
		Camera mainCamera = Go("Main Camera").AddComponent<Camera>();
		mainCamera.tag = "MainCamera";
		// The camera starts 40 up and 90 back, with a 60-degree field of view and clip planes from
		// 0.3 to 5000.
		mainCamera.transform.position = new Vector3(0, 40, -90);
		mainCamera.fieldOfView = 60;
		mainCamera.nearClipPlane = 0.3f;
		mainCamera.farClipPlane = 5000;
		CameraController cameraController = mainCamera.gameObject.AddComponent<CameraController>();
		cameraController.CameraToControl = mainCamera;
		// The movement plane is an empty root handed to the camera controller.
		cameraController.MovementPlaneGameObject = Go("Movement Plane");
		LaunchVectorRenderer launchVector = mainCamera.gameObject.AddComponent<LaunchVectorRenderer>();
		mainCamera.gameObject.AddComponent<MovementPlaneRenderer>();
		Camera blackHoleCamera = Go("Black Hole Camera", mainCamera.gameObject).AddComponent<Camera>();
		blackHoleCamera.fieldOfView = 60;
		Camera uiCamera = Go("UI Camera").AddComponent<Camera>();
		uiCamera.gameObject.AddComponent<LightHider>().LightToHide = universeLight;

		GameObject universe = Go("Universe");
		// An empty inactive root, given to the game controller as QuicksaveUniverse.
		GameObject quicksave = Go("Quicksave Universe", null, false);

		game = Go("Game").AddComponent<GameSceneController>();
		ui = Go("User Interface").AddComponent<GameSceneUIController>();
		audio = Go("Audio").AddComponent<GameSceneAudioController>();
		// One sound object per AudioSource field, named as the field: "sound: Whoosh".
		foreach (string sound in new[] { "Music", "Select", "Toggle On", "Toggle Off", "Rewind", "Explosion", "Pop", "Whoosh", "Suck", "Alien Speech" })
			typeof(GameSceneAudioController).GetField(sound.Replace(" ", "")).SetValue(audio, Go(sound, audio.gameObject).AddComponent<AudioSource>());
		// 44100 * 4 samples on one channel at 44100 Hz make a four-second clip. This must follow
		// the loop, which is what creates the AlienSpeech source.
		audio.AlienSpeech.clip = AudioClip.Create("Alien Speech", 44100 * 4, 1, 44100, false);
		graphics = Go("Graphics").AddComponent<GameSceneGraphicsController>();
		graphics.Explosion = Prefab("Explosion");
		// The trail material uses the Mobile/Particles/Additive shader.
		graphics.TrailMaterial = new Material(Shader.Find("Mobile/Particles/Additive"));
		physics = Go("Physics").AddComponent<GameScenePhysicsController>();
		// Starts at 1, in step with the Time slider.
		physics.TimeMultiplier = 1;
		physics.Universe = universe;
		input = Go("Input").AddComponent<GameSceneInputController>();
		// Both visualizers start inactive under the input controller.
		input.DestroyVisualizer = Go("Destroy Area", input.gameObject, false);
		input.FollowVisualizer = Go("Follow Area", input.gameObject, false);

		// Wiring runs last, once every controller exists, so every captured variable is non-null
		// from here on.
		game.UserInterfaceController = ui;
		game.AudioController = audio;
		game.GraphicsController = graphics;
		game.PhysicsController = physics;
		game.InputController = input;
		game.MainCamera = mainCamera;
		game.BlackHoleCamera = blackHoleCamera;
		game.QuicksaveUniverse = quicksave;
		game.BlackHoleShader = Shader.Find("Hidden/Gravitational Lens");
		game.Asteroid1 = Prefab("Asteroid 1");
		game.Asteroid2 = Prefab("Asteroid 2");
		game.Asteroid3 = Prefab("Asteroid 3");
		ui.SceneController = game;
		ui.HudUIController = hud;
		ui.BodySelectionUIController = selection;
		ui.SettingsUIController = settings;
		ui.SaveUIController = save;
		ui.PopupController = popups;
		ui.UICamera = uiCamera;
		// Chained assignment: each screen controller points back to the one UI controller, and the
		// controllers on the next lines all point to the game controller.
		hud.UIController = selection.UIController = settings.UIController = save.UIController = ui;
		audio.SceneController = graphics.SceneController = physics.SceneController = input.SceneController = game;
		tool.SceneController = movement.SceneController = stats.SceneController = game;
		foreach (BodySelectionBehaviour choice in choices)
			choice.SceneController = game;
		launchVector.InputController = input;

		// Tutorial runs on the finished wiring, because BackupBody reads game.AudioController.
		if (tutorial)
			Tutorial(game, ui, movement);
	}

	/// <summary>
	/// Level 2 is level 1 plus the tutorial: the alien, its speech bubble, the animated fingers,
	/// the lesson menu, the buttons the alien points at and a backup of four bodies, the Sun first.
	/// </summary>
	static void Tutorial(GameSceneController game, GameSceneUIController ui, MovementToggleBehaviour movement)
	{
		TutorialController tutorial = Go("Tutorial").AddComponent<TutorialController>();
		tutorial.SceneController = game;
		// The alien's own world, away from the universe, seen by the tutorial and alien cameras.
		Vector3 stage = new Vector3(1000, 0, 0);
		// Both cameras sit 10 units in front of the stage along -z; with no rotation set, they
		// look along +z toward it.
		tutorial.TutorialCamera = Go("Tutorial Camera").AddComponent<Camera>();
		tutorial.TutorialCamera.transform.position = stage + new Vector3(0, 0, -10);
		tutorial.AlienCamera = Go("Alien Camera").AddComponent<Camera>();
		tutorial.AlienCamera.transform.position = stage + new Vector3(0, 0, -10);
		tutorial.AlienHelper = Go("Alien");
		// The alien stands left of and below the stage centre, and the bubble 2 units above it.
		tutorial.AlienHelper.transform.position = stage + new Vector3(-3, -2, 0);
		tutorial.AlienHelperAnimator = tutorial.AlienHelper.AddComponent<Animator>();
		tutorial.AlienSpeechBubble = Go("Speech Bubble");
		tutorial.AlienSpeechBubble.transform.position = stage + new Vector3(0, 2, 0);
		SpeechBubbleBehaviour bubble = tutorial.AlienSpeechBubble.AddComponent<SpeechBubbleBehaviour>();
		bubble.Tutorial = tutorial;
		bubble.SpeechBubbleAnimator = tutorial.AlienSpeechBubble.AddComponent<Animator>();
		// The bubble billboards toward the alien camera.
		tutorial.AlienSpeechBubble.AddComponent<CameraFacingBillboard>().CameraToFace = tutorial.AlienCamera;
		tutorial.SpeechBubbleBehaviour = bubble;
		tutorial.AlienSpeechContent = Label(tutorial.AlienSpeechBubble, "Speech", "");

		tutorial.RaycastBlocker = Go("Tutorial Blocker").AddComponent<TutorialRaycastBlockerBehaviour>();
		tutorial.RaycastBlocker.Tutorial = tutorial;
		tutorial.RaycastBlocker.BlockerAnimator = tutorial.RaycastBlocker.gameObject.AddComponent<Animator>();

		GameObject canvas = Go("Tutorial Canvas");
		canvas.AddComponent<Canvas>();
		// With Above set to the tutorial canvas, the blocker, while active, covers every object
		// under any canvas except those under the tutorial canvas, its lesson and pointed-at
		// buttons.
		tutorial.RaycastBlocker.gameObject.AddComponent<ClickBlocker>().Above = canvas;
		tutorial.TutorialSelectionButtons = Go("Lessons", canvas);
		// Each lesson button jumps the tutorial straight to a fixed step number.
		Button(tutorial.TutorialSelectionButtons, "Intro Lesson", () => tutorial.SetStep(3));
		Button(tutorial.TutorialSelectionButtons, "Camera Lesson", () => tutorial.SetStep(8));
		Button(tutorial.TutorialSelectionButtons, "Creation Lesson", () => tutorial.SetStep(26));
		// The buttons the alien points at: each does what its step asks, then moves on.
		tutorial.RotationPanButton = Flashing(Switch(canvas, "Tutorial Movement", true, null, () => { tutorial.Forward(); movement.Toggle(); }).gameObject);
		tutorial.BodySelectionButton = Flashing(Button(canvas, "Tutorial Bodies", () => { ui.ShowBodySelectionUI(); tutorial.Forward(); }).gameObject);
		tutorial.AcceptButton = Flashing(Button(canvas, "Tutorial Accept", () => { ui.ShowHudUI(); tutorial.Forward(); }).gameObject);
		// ToolToggle keeps the switch component, so the switch is passed to Flashing on its own
		// line; its tap selects the destroy tool before moving on.
		tutorial.ToolToggle = Switch(canvas, "Tutorial Tool", true, null, () => { game.InputController.SetTool(Tool.DESTROY); tutorial.Forward(); });
		Flashing(tutorial.ToolToggle.gameObject);
		tutorial.ClearUniverseButton = Flashing(Button(canvas, "Tutorial Clear", () => { game.PhysicsController.ClearUniverse(); ui.ShowHudUI(); tutorial.Forward(); }).gameObject);

		// The demo fingers: their animations would move them and call Press and Release.
		tutorial.FingersAnimator = Go("Fingers", null, false).AddComponent<Animator>();
		tutorial.Finger0 = Go("Finger 0", tutorial.FingersAnimator.gameObject);
		tutorial.Finger0.transform.position = stage + new Vector3(-1, 0, 0);
		tutorial.Finger1 = Go("Finger 1", tutorial.FingersAnimator.gameObject);
		tutorial.Finger1.transform.position = stage + new Vector3(1, 0, 0);
		// The single finger and its pressed variant start inactive, as does the two-finger group.
		tutorial.Finger = Go("Finger", null, false);
		tutorial.Finger.transform.position = stage + new Vector3(2, 1, 0);
		tutorial.Finger.AddComponent<FingerBehaviour>().Controller = tutorial;
		tutorial.FingerAnimator = tutorial.Finger.AddComponent<Animator>();
		tutorial.PressedFinger = Go("Pressed Finger", tutorial.Finger, false);

		// The backup root is inactive, so its four bodies are built but their scripts do not run.
		GameObject backup = Go("Universe Backup", null, false);
		tutorial.UniverseBackup = backup.transform;
		// gm is G times the Sun's mass of 1,000,000. Each orbiter starts at distance r from the
		// fixed Sun, moving at sqrt(gm / r) at right angles to its radius: r is 40 for the planet,
		// 70 for the giant and 55 for the moonlet. All three turn the same way about the y axis:
		// (40,0,0) moving +z, (-70,0,0) moving -z and (0,0,55) moving -x.
		float gm = GravityHandler.G * 1000000;
		BackupBody(game, backup, "Sun", "Star - Orange", 1000000, Vector3.zero, Vector3.zero, true);
		BackupBody(game, backup, "Planet", "Rocky Planet", 5000, new Vector3(40, 0, 0), new Vector3(0, 0, Mathf.Sqrt(gm / 40)), false);
		BackupBody(game, backup, "Giant", "Gas Giant", 20000, new Vector3(-70, 0, 0), new Vector3(0, 0, -Mathf.Sqrt(gm / 70)), false);
		BackupBody(game, backup, "Moonlet", "Moon", 500, new Vector3(0, 0, 55), new Vector3(-Mathf.Sqrt(gm / 55), 0, 0), false);
	}

	/// <summary>
	/// A launched body as the scene holds it: the prefab with its gravity, collisions, spin and
	/// inactive explosion.
	/// </summary>
	static void BackupBody(GameSceneController game, GameObject backup, string name, string prefab, float mass, Vector3 position, Vector3 velocity, bool isFixed)
	{
		// Instantiate copies the registered prefab; the copy is then renamed and parented under
		// the backup.
		GameObject body = Object.Instantiate(Prefab(prefab));
		body.name = name;
		body.transform.SetParent(backup.transform);
		body.transform.position = position;
		// The uniform scale comes from the mass through MassToScale.
		body.transform.localScale = Vector3.one * GameSceneInputController.MassToScale(mass);
		GravityHandler gravity = body.AddComponent<GravityHandler>();
		gravity.PrefabName = prefab;
		gravity.Mass = mass;
		gravity.Velocity = velocity;
		gravity.FixedPosition = isFixed;
		// A kinematic Rigidbody, a 2 rpm spin, and a CollisionHandler tied to the game, this
		// body's gravity and the scene's explosion sound.
		body.AddComponent<Rigidbody>().isKinematic = true;
		body.AddComponent<SimpleSpin>().RevolutionsPerMinute = 2;
		CollisionHandler collision = body.AddComponent<CollisionHandler>();
		collision.SceneController = game;
		collision.Gravity = gravity;
		collision.ExplosionSound = game.AudioController.Explosion;
		// Each body gets its own inactive copy of the Explosion prefab, centred on it.
		collision.Explosion = Object.Instantiate(Prefab("Explosion"));
		collision.Explosion.transform.SetParent(body.transform);
		collision.Explosion.transform.localPosition = Vector3.zero;
		collision.Explosion.SetActive(false);
	}
	#endregion

	#region Building blocks
	/// <summary>
	/// Every object in the levels comes from here. SetParent with false keeps the new object's
	/// local position, rotation and scale, so it sits at its parent's origin; an inactive object is
	/// switched off right after creation.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		if (!active)
			go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Adds a RectTransform sized width by height; fills and containers use a zero size.
	/// </summary>
	static GameObject Ui(string name, GameObject parent, float width, float height, bool active = true)
	{
		GameObject go = Go(name, parent, active);
		go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		return go;
	}

	/// <summary>
	/// A canvas with its animator; a null name puts them on the parent itself.
	/// </summary>
	static GameObject Panel(string name, GameObject parent, out Animator animator)
	{
		GameObject go = name == null ? parent : Go(name, parent);
		go.AddComponent<Canvas>();
		animator = go.AddComponent<Animator>();
		return go;
	}

	static Text Label(GameObject parent, string name, string text)
	{
		Text label = Go(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static Image Picture(GameObject parent, string name)
	{
		return Go(name, parent).AddComponent<Image>();
	}

	/// <summary>
	/// A button on a new child, or on the parent itself when the name is null.
	/// </summary>
	static Button Button(GameObject parent, string name, UnityAction onClick)
	{
		GameObject go = name == null ? parent : Go(name, parent);
		Button button = go.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// Stores only the script and method name; nothing is looked up until a click arrives.
	/// </summary>
	static void Wire(GameObject go, MonoBehaviour script, string method)
	{
		ClickTarget target = go.AddComponent<ClickTarget>();
		target.Target = script;
		target.Method = method;
	}

	/// <summary>
	/// Range and start value are set before the listener is added, so setting the start value here
	/// does not call it.
	/// </summary>
	static Slider Slider(GameObject parent, string name, float min, float max, float value, UnityAction<float> onValueChanged)
	{
		Slider slider = Go(name, parent).AddComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.value = value;
		slider.onValueChanged.AddListener(onValueChanged);
		return slider;
	}

	/// <summary>
	/// isOn is set before the listener is added, so the start state calls nothing.
	/// </summary>
	static Toggle Toggle(GameObject parent, string name, bool isOn, UnityAction<bool> onValueChanged)
	{
		Toggle toggle = Go(name, parent).AddComponent<Toggle>();
		toggle.isOn = isOn;
		toggle.onValueChanged.AddListener(onValueChanged);
		return toggle;
	}

	/// <summary>
	/// A null onEndEdit leaves the field with no listener, as for the save name field.
	/// </summary>
	static InputField Input(GameObject parent, string name, string text, UnityAction<string> onEndEdit)
	{
		InputField field = Go(name, parent).AddComponent<InputField>();
		field.text = text;
		if (onEndEdit != null)
			field.onEndEdit.AddListener(onEndEdit);
		return field;
	}

	/// <summary>
	/// A TwoImageToggle with its two images; its button toggles it, then runs the click action.
	/// </summary>
	static TwoImageToggle Switch(GameObject parent, string name, bool isOn, UnityAction<bool> onToggle, UnityAction onClick)
	{
		// isOn and the images are set before any listener. On a tap, Toggle runs first and the
		// click action second, so the action sees the new state.
		GameObject go = Go(name, parent);
		TwoImageToggle toggle = go.AddComponent<TwoImageToggle>();
		toggle.isOn = isOn;
		toggle.onImage = Picture(go, name + " On");
		toggle.offImage = Picture(go, name + " Off");
		toggle.onToggle = new OnToggle();
		if (onToggle != null)
			toggle.onToggle.AddListener(onToggle);
		Button(go, null, () => { toggle.Toggle(); if (onClick != null) onClick(); });
		return toggle;
	}

	/// <summary>
	/// An IntSelector with its input, plus and minus buttons (a click is a press and a release;
	/// holding is `send NAME OnPlusPress` ... `send NAME OnPlusRelease`).
	/// </summary>
	static IntSelector Selector(GameObject parent, string name, int min, int max, int initial, out InputField field, UnityAction<int> onChange, UnityAction<string> onEndEdit)
	{
		GameObject go = Go(name, parent);
		IntSelector selector = go.AddComponent<IntSelector>();
		selector.MinValue = min;
		selector.MaxValue = max;
		selector.InitialValue = initial;
		selector.AllowQuickUpdates = true;
		// The increase and decrease events both get the same handler.
		selector.onValueIncreased = new OnValueChanged();
		selector.onValueIncreased.AddListener(onChange);
		selector.onValueDecreased = new OnValueChanged();
		selector.onValueDecreased.AddListener(onChange);
		// Ending an edit first calls the selector's UpdateValue, then passes the raw text on.
		field = Input(go, name + " Input", "", text => { selector.UpdateValue(); onEndEdit(text); });
		selector.NumberDisplay = field;
		Button(go, name + " +", () => { selector.OnPlusPress(); selector.OnPlusRelease(); });
		Button(go, name + " -", () => { selector.OnMinusPress(); selector.OnMinusRelease(); });
		return selector;
	}

	static DimmerBehaviour Dimmer(GameObject parent)
	{
		// A Dimmer child with its own Animator under the given parent.
		DimmerBehaviour dimmer = Go("Dimmer", parent).AddComponent<DimmerBehaviour>();
		dimmer.DimmerAnimator = dimmer.gameObject.AddComponent<Animator>();
		return dimmer;
	}

	static GameObject Popup(GameObject container, string name, string question, UnityAction confirm, UnityAction cancel)
	{
		// Each confirm popup starts inactive; for the name Clear, its objects are Clear Popup,
		// Clear Question, Confirm Clear and Cancel Clear.
		GameObject popup = Go(name + " Popup", container, false);
		Label(popup, name + " Question", question);
		Button(popup, "Confirm " + name, confirm);
		Button(popup, "Cancel " + name, cancel);
		return popup;
	}

	/// <summary>
	/// The tutorial's pointed-at buttons start hidden and flash their image when shown.
	/// </summary>
	static GameObject Flashing(GameObject button)
	{
		Flasher flasher = button.AddComponent<Flasher>();
		// Uses the button's own Image when it has one, otherwise adds one for the flasher.
		flasher.ImageToFlash = button.GetComponent<Image>() ?? button.AddComponent<Image>();
		flasher.NumberOfTimes = 6;
		button.SetActive(false);
		return button;
	}
	#endregion
}

/// <summary>
/// A click wired in a prefab to a script of the same prefab. Unity points each copy's call at the
/// copy's own script; Target is a reference into the hierarchy, so a copy of this points there too.
/// </summary>
public class ClickTarget : MonoBehaviour
{
	public MonoBehaviour Target;
	public string Method;

	public void OnPointerClick()
	{
		// SendMessage goes to the Target's whole object, so every script there with a method of
		// that name receives it.
		Target.gameObject.SendMessage(Method);
	}
}

/// <summary>
/// An image that stops the event system's clicks while its object is active: it covers what is
/// under Area, or with no Area every canvas but Above, the one drawn over it.
/// </summary>
public class ClickBlocker : MonoBehaviour
{
	public GameObject Area;
	public GameObject Above;

	/// <summary>
	/// Above takes precedence: a target under Above is never covered. Otherwise, with an Area the
	/// target must lie under it, and with no Area any target with a Canvas on itself or a parent
	/// counts.
	/// </summary>
	public bool Covers(GameObject target)
	{
		if (Above != null && Under(target, Above))
			return false;
		return Area != null ? Under(target, Area) : target.GetComponentInParent<Canvas>() != null;
	}

	static bool Under(GameObject target, GameObject root)
	{
		// Walks from the target up to the scene root, counting the target itself, so an object is
		// under itself.
		for (Transform t = target.transform; t != null; t = t.parent)
			if (t.gameObject == root)
				return true;
		return false;
	}
}
