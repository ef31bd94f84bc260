// The start: builds the game's scenes (Loading, MainMenu, Game, MultiplayerGame) and prefabs, as Unity's editor held them.
// Art is blank: a sprite is only its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds every scene in code. Register hands the builders to Engine, and each builder runs when
/// its scene loads. The builders share the prefabs held in the static fields below. Prefabs makes
/// those on the first scene load and they last across later loads.
/// </summary>
public static class Scenes
{
	/// <summary>Where the joystick sits on the screen, in every scene.</summary>
	public static readonly Vector3 JoystickPosition = new Vector3(100, 100, 0);
	/// <summary>
	/// The index is the planeId, and the sprite name comes from the name: "Paper Plane" gives
	/// "plane_paper_plane". Index 6 gets a rotor in Prefabs, so reordering this list moves the
	/// rotor to another plane.
	/// </summary>
	public static readonly string[] PlaneNames = { "Paper Plane", "Jet", "Glider", "Biplane", "Rocket", "Zeppelin", "Helicopter" };

	/// <summary>The places on the maps: name in Dutch, name in English, x and z on the map.</summary>
	public static readonly object[][] Netherlands =
	{
		new object[] { "Amsterdam", "Amsterdam", -1.8f, 1.4f }, new object[] { "Groningen", "Groningen", 5.7f, 7.0f },
		new object[] { "Maastricht", "Maastricht", 1.8f, -8.5f }, new object[] { "Rotterdam", "Rotterdam", -3.7f, -1.5f },
		new object[] { "Den Haag", "The Hague", -4.5f, 0.5f }, new object[] { "Eindhoven", "Eindhoven", 0.8f, -4.6f },
		new object[] { "Leeuwarden", "Leeuwarden", 2.3f, 6.8f }, new object[] { "Enschede", "Enschede", 7.2f, 0.5f },
	};
	/// <summary>
	/// Same layout as Netherlands. Level names each point after the English name (index 1), giving
	/// for example "dest_Paris". It unboxes indexes 2 and 3 as float, so they must stay float
	/// literals: a boxed int such as 3 would throw InvalidCastException there.
	/// </summary>
	public static readonly object[][] Europe =
	{
		new object[] { "Parijs", "Paris", -3.2f, -2.2f }, new object[] { "Londen", "London", -4.3f, 0.8f },
		new object[] { "Rome", "Rome", 1.1f, -5.8f }, new object[] { "Madrid", "Madrid", -5.8f, -6.5f },
		new object[] { "Stockholm", "Stockholm", 3.4f, 3.3f }, new object[] { "Athene", "Athens", 5.8f, -7.8f },
		new object[] { "Oslo", "Oslo", 0.3f, 3.6f }, new object[] { "Warschau", "Warsaw", 4.6f, -1.4f },
	};

	/// <summary>
	/// Stays null until Prefabs has run once, so it also works as the flag that the prefabs exist.
	/// </summary>
	static GameObject[] _planes;
	/// <summary>
	/// Templates made in Prefabs and read by the scene builders. _rewardParticles is also read by
	/// Level, so it must be set before the maps are built.
	/// </summary>
	static GameObject _netherlands, _europe, _rewardParticles, _lobbyButton, _planeButton, _scorePanel;

	/// <summary>
	/// Player.Main calls this before loading "Loading", so every name below is known before the
	/// first LoadLevel. Passing the method groups here builds nothing yet.
	/// </summary>
	public static void Register()
	{
		// The first scene Player.Main loads. It makes the prefabs and starts the Client object.
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("Game", Game);
		Engine.RegisterScene("MultiplayerGame", MultiplayerGame);
	}

	#region helpers
	/// <summary>
	/// With a null parent the object stays a root. With a parent, SetParent with worldPositionStays
	/// false keeps the local values, so positions set later by At are relative to that parent.
	/// </summary>
	static GameObject Obj(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// Puts RectTransform first, which marks the object as UI for Player.OnScreen. Such an object
	/// is shown only under a root with a CanvasScaler and within ±400 across and ±300 up. A panel
	/// at y -450 on a canvas at the origin is therefore not printed.
	/// </summary>
	static GameObject UI(string name, Transform parent, params Type[] types)
	{
		return Obj(name, parent, new[] { typeof(RectTransform) }.Concat(types).ToArray());
	}

	/// <summary>
	/// Sets the local position and returns the same object so calls chain. Level passes 0 for y and
	/// the map coordinate as z.
	/// </summary>
	static GameObject At(this GameObject go, float x, float y, float z = 0) { go.transform.localPosition = new Vector3(x, y, z); return go; }
	/// <summary>
	/// Player.Target and Show skip anything not activeInHierarchy, so every child of a panel turned
	/// off here also can't be clicked or shown.
	/// </summary>
	static GameObject Off(this GameObject go) { go.SetActive(false); return go; }

	/// <summary>A text; with an English word too, it follows the language (LanguageText).</summary>
	static Text Label(Transform parent, string name, string nl, string en = null)
	{
		// The text starts in English when an English word is given, else in the Dutch one.
		// Label(...,"Laden...","Loading...") first shows "Loading...".
		Text text = UI(name, parent, typeof(Text)).GetComponent<Text>();
		text.text = en ?? nl;
		// Texts with no English word, such as "-", "+" or the empty value labels, get no
		// LanguageText and keep their text when the language changes.
		if (en != null)
		{
			LanguageText language = text.gameObject.AddComponent<LanguageText>();
			language.txtNL = nl;
			language.txtEN = en;
		}
		return text;
	}

	/// <summary>
	/// The label is a child named "Text", which is what Player.Target matches, so "click Play"
	/// finds this button by its caption. A null click adds no listener.
	/// </summary>
	static GameObject Btn(Transform parent, string name, string nl, string en, UnityAction click)
	{
		GameObject go = UI(name, parent, typeof(Image), typeof(Button));
		Label(go.transform, "Text", nl, en);
		if (click != null) go.GetComponent<Button>().onClick.AddListener(click);
		return go;
	}

	/// <summary>
	/// Reuses an Animation that is already there, such as the one WelcomeScreen is made with,
	/// rather than adding a second. The clip name is only stored.
	/// </summary>
	static Animation Anim(GameObject go, string clip = "default", bool playAutomatically = false)
	{
		Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		animation.clip = clip;
		animation.playAutomatically = playAutomatically;
		return animation;
	}

	/// <summary>
	/// fadeOutAtStart becomes playAutomatically for both cloud halves. Loading passes false, while
	/// the menu and game scenes pass true, so their clouds play as the scene opens.
	/// </summary>
	static TransitionClouds Transition(Transform parent, bool fadeOutAtStart)
	{
		TransitionClouds clouds = UI("pnlTransition", parent, typeof(TransitionClouds)).GetComponent<TransitionClouds>();
		clouds.leftClouds = UI("LeftClouds", clouds.transform);
		clouds.rightClouds = UI("RightClouds", clouds.transform);
		Anim(clouds.leftClouds, "FadeInLeftTransition", fadeOutAtStart);
		Anim(clouds.rightClouds, "FadeInRightTransition", fadeOutAtStart);
		return clouds;
	}

	/// <summary>
	/// Only x and y of the local position are used, and z is set to 0. Game finds this object by
	/// the name "JoyStick", so that name must stay as it is.
	/// </summary>
	static JoystickScript Joystick(Transform parent, Vector3 local)
	{
		JoystickScript joystick = UI("JoyStick", parent, typeof(JoystickScript)).At(local.x, local.y).GetComponent<JoystickScript>();
		joystick.image = new Sprite("joystick_stick");
		UI("Stick", joystick.transform, typeof(Image));
		return joystick;
	}

	/// <summary>
	/// A root named "Canvas" with a CanvasScaler, the component Player.OnScreen needs on the root
	/// before any UI under it is printed.
	/// </summary>
	static GameObject MakeCanvas(params Type[] types) { return UI("Canvas", null, new[] { typeof(CanvasScaler) }.Concat(types).ToArray()); }
	#endregion

	#region prefabs
	/// <summary>The prefabs, made once and kept out of every scene.</summary>
	static void Prefabs()
	{
		// Every builder calls Prefabs (Loading, MainMenu, GameHud). Whichever scene loads first
		// makes the prefabs, and later loads reuse them.
		if (_planes != null) return;
		_planes = new GameObject[PlaneNames.Length];
		for (int i = 0; i < PlaneNames.Length; i++)
		{
			// Each plane is a root object with a sprite and a MainPlane that carries its id, name
			// and main image.
			GameObject plane = Obj("Plane" + i, null, typeof(SpriteRenderer), typeof(MainPlane));
			MainPlane main = plane.GetComponent<MainPlane>();
			main.planeId = i;
			main.planeName = PlaneNames[i];
			// For example "Biplane" gives the sprite "plane_biplane".
			main.planeMainImage = new Sprite("plane_" + PlaneNames[i].ToLower().Replace(' ', '_'));
			plane.GetComponent<SpriteRenderer>().sprite = main.planeMainImage;
			// Index 6 is "Helicopter" in PlaneNames. Only that plane gets a rotor child.
			if (i == 6)
			{
				GameObject rotor = Obj("Rotor", plane.transform, typeof(SpriteRenderer), typeof(HelicopterAnimation));
				// The chained assignment gives the renderer and HelicopterAnimation the same
				// Sprite.
				rotor.GetComponent<HelicopterAnimation>().helicopterRotors = rotor.GetComponent<SpriteRenderer>().sprite = new Sprite("helicopter_rotors");
			}
			// _planes keeps the value Engine.Prefab returns. RegisterResource gets the object
			// passed in, under "Planes".
			_planes[i] = Engine.Prefab(plane);
			Engine.RegisterResource("Planes", plane);
		}

		// Made before the maps because Level copies _rewardParticles into every DestinationPoint.
		// Building the maps first would copy null.
		_rewardParticles = Obj("RewardParticles", null, typeof(RewardParticlesScript));
		RewardParticlesScript particles = _rewardParticles.GetComponent<RewardParticlesScript>();
		// Four particle systems, one per colour, each a child of the reward object and each
		// referenced by RewardParticlesScript.
		particles._ptclYellow = Obj("ptclYellow", _rewardParticles.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		particles._ptclGreen = Obj("ptclGreen", _rewardParticles.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		particles._ptclBlue = Obj("ptclBlue", _rewardParticles.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		particles._ptclRed = Obj("ptclRed", _rewardParticles.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Engine.Prefab(_rewardParticles);
		// The prefab return values are kept for the maps and later handed to the game managers as
		// netherlands and europe.
		_netherlands = Engine.Prefab(Level("Netherlands", Netherlands));
		_europe = Engine.Prefab(Level("Europe", Europe));

		// Template button for lobby entries, handed to ClientHUD as btnPrefab. Its caption starts
		// empty.
		_lobbyButton = UI("btnLobby", null, typeof(Image), typeof(Button));
		Label(_lobbyButton.transform, "Text", "");
		Engine.Prefab(_lobbyButton);
		_planeButton = UI("btnPlane", null, typeof(Image), typeof(Button));
		((RectTransform)_planeButton.transform).sizeDelta = new Vector2(100, 100);
		Label(_planeButton.transform, "Text", "");
		UI("Image", _planeButton.transform, typeof(Image));
		Engine.Prefab(_planeButton);
		_scorePanel = UI("pnlScoreRow", null, typeof(Image));
		// A score row has four text fields and a plane image. MultiplayerController gets it as
		// prefabScorePanel.
		foreach (string name in new[] { "txt_Place", "txt_PlayerName", "txt_Score", "txt_Time" }) Label(_scorePanel.transform, name, "");
		UI("img_Plane", _scorePanel.transform, typeof(Image));
		Engine.Prefab(_scorePanel);
	}

	/// <summary>
	/// Builds one map as a root with the sprite "map_" plus the lower-case name (for example
	/// "map_europe") and boundaries of 9 by 9.5. Each place becomes an inactive child point.
	/// </summary>
	static GameObject Level(string name, object[][] places)
	{
		GameObject map = Obj(name, null, typeof(SpriteRenderer), typeof(Level));
		map.GetComponent<SpriteRenderer>().sprite = new Sprite("map_" + name.ToLower());
		Level level = map.GetComponent<Level>();
		level.levelBoundaries = new Vector2(9f, 9.5f);
		foreach (object[] place in places)
		{
			// A point sits at (x, 0, z) on the map. It starts inactive, so neither Target nor Show
			// sees it until it is turned on.
			GameObject point = Obj("dest_" + place[1], map.transform, typeof(SpriteRenderer), typeof(DestinationPoint)).At((float)place[2], 0, (float)place[3]).Off();
			point.GetComponent<SpriteRenderer>().sprite = new Sprite("destination");
			// Alpha 0 hides the point; Player.Show also skips sprites whose alpha is 0.
			point.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			DestinationPoint destination = point.GetComponent<DestinationPoint>();
			destination.locationNameNL = (string)place[0];
			destination.locationNameEN = (string)place[1];
			// Each point gets a maxLifetime of 15 and the shared reward particles.
			destination.maxLifetime = 15;
			destination.rewardParticles = _rewardParticles;
			// allDestinationPoints keeps the order of the places table.
			level.allDestinationPoints.Add(point);
		}
		return map;
	}
	#endregion

	/// <summary>
	/// The loading scene has a camera, a canvas whose clouds don't play at start, and a
	/// LoadingScreen that holds those clouds. The Client root sits outside the canvas.
	/// </summary>
	static void Loading()
	{
		Prefabs();
		Obj("Main Camera", null, typeof(Camera));
		GameObject canvas = MakeCanvas();
		TransitionClouds clouds = Transition(canvas.transform, false);
		LoadingScreen loading = UI("LoadingScreen", canvas.transform, typeof(LoadingScreen)).GetComponent<LoadingScreen>();
		loading.screenTransition = clouds.gameObject;
		Label(loading.transform, "txtLoading", "Laden...", "Loading...");
		// A root with no RectTransform, so it counts as world and is never filtered by OnScreen.
		Obj("Client", null, typeof(ClientScript));
	}

	/// <summary>
	/// Builds the main menu. The first-run welcome screen, the main buttons and the panels for
	/// single player, multiplayer, settings, customisations and about all live under one canvas,
	/// and their buttons call MenuManager, ClientHUD, WelcomeScreen and PlayerSettings.
	/// </summary>
	static void MainMenu()
	{
		Prefabs();
		// The camera sits at (0, 10, 0), the same place GameHud uses in the game scenes.
		Obj("Main Camera", null, typeof(Camera), typeof(CamScript)).At(0, 10, 0);
		Obj("LevelToLoad", null, typeof(LevelToLoad));
		MenuManager menu = Obj("PresentationMenuManager", null, typeof(MenuManager)).GetComponent<MenuManager>();

		// The first-run welcome screen.
		WelcomeScreen welcome = UI("WelcomeScreen", null, typeof(WelcomeScreen), typeof(Animation)).GetComponent<WelcomeScreen>();
		// pnlSelectName and pnlSelectPlane are children of this panel, so turning it off hides the
		// whole welcome flow.
		welcome.pnlWelcome = UI("pnlWelcome", welcome.transform, typeof(Image));
		Label(welcome.pnlWelcome.transform, "txtWelcome", "Welkom bij Paper Plane!", "Welcome to Paper Plane!");
		welcome.pnlSelectName = UI("pnlSelectName", welcome.pnlWelcome.transform, typeof(Animation));
		Label(welcome.pnlSelectName.transform, "txtChooseName", "Hoe heet je?", "What is your name?");
		welcome.nameInputField = NameField(welcome.pnlSelectName.transform, "inp_PlayerName", false);
		// btnApply gets two listeners, run in the order added: first the name is received, then
		// the name panel closes.
		welcome.btnApply = Btn(welcome.pnlSelectName.transform, "btnApply", "Toepassen", "Apply", welcome.RecieveName);
		welcome.btnApply.GetComponent<Button>().onClick.AddListener(welcome.CloseSelectNamePanel);
		welcome.pnlSelectPlane = UI("pnlSelectPlane", welcome.pnlWelcome.transform, typeof(Animation));
		Label(welcome.pnlSelectPlane.transform, "txtChoosePlane", "Kies je vliegtuig", "Choose your plane");
		// With welcome true, the plane picker uses the welcome-screen show and hide methods.
		PlanePicker(welcome.pnlSelectPlane.transform, "PlanesToSelect", "welcomeScreen", true);
		Btn(welcome.pnlSelectPlane.transform, "btnClose", "Sluiten", "Close", welcome.CloseWelcomePanel);

		// The canvas carries ClientHUD. Its methods are bound below as the multiplayer button
		// listeners, and it gets the lobby button template and the planes.
		GameObject canvas = MakeCanvas(typeof(ClientHUD));
		ClientHUD hud = canvas.GetComponent<ClientHUD>();
		hud.btnPrefab = _lobbyButton;
		hud.planes = _planes;
		menu.pnlBackground = UI("pnlBackground", canvas.transform, typeof(Image));
		menu.pnlBackground.GetComponent<Image>().sprite = new Sprite("menu_background");
		// Every menu panel is a child of the scroll content. Panels built at y -450 lie past the
		// ±300 that Player.OnScreen prints until they or the content are moved.
		menu.scrollContent = UI("ScrollContent", canvas.transform);
		Transform scroll = menu.scrollContent.transform;

		// The main buttons.
		Transform main = UI("pnlMain", scroll).transform;
		// Title and main buttons sit at the content's origin, so they are the ones on screen when
		// the menu opens.
		Label(main, "txtTitle", "Papieren Vliegtuig", "Paper Plane");
		Btn(main, "btnPlay", "Spelen", "Play", menu.Play);
		Btn(main, "btnSingleplayer", "Alleen spelen", "Single player", menu.ShowSinglePlayerLevelOverview);
		Btn(main, "btnMultiplayer", "Samen spelen", "Multiplayer", menu.ShowMultiPlayerLevelOverview);
		Btn(main, "btnSettings", "Instellingen", "Settings", menu.ShowSkinSelectionOverview);
		// The language button carries the sprites for both languages. Its click goes to
		// SwapLanguage on the flag image child, not to a method on the button itself.
		GameObject languageButton = UI("btnLanguage", main, typeof(Image), typeof(Button), typeof(LanguageSwapScript));
		LanguageSwapScript swap = languageButton.GetComponent<LanguageSwapScript>();
		swap.btn_en = new Sprite("btn_en"); swap.bt_en_pressed = new Sprite("btn_en_pressed");
		swap.btn_nl = new Sprite("btn_nl"); swap.btn_nl_pressed = new Sprite("btn_nl_pressed");
		LanguageSettings flag = UI("imgFlag", languageButton.transform, typeof(Image), typeof(LanguageSettings)).GetComponent<LanguageSettings>();
		flag.imgNL = new Sprite("flag_nl"); flag.imgEN = new Sprite("flag_en");
		languageButton.GetComponent<Button>().onClick.AddListener(flag.SwapLanguage);
		MainMenuFlagInteraction globe = UI("btnGlobe", main, typeof(Image), typeof(Button), typeof(MainMenuFlagInteraction)).GetComponent<MainMenuFlagInteraction>();
		globe.pnlEarth = UI("pnlEarth", globe.transform, typeof(Image));
		globe.pnlEarth.GetComponent<Image>().sprite = new Sprite("earth");
		// The earth rotation plays at once, since playAutomatically is true and Play is called
		// here too.
		Anim(globe.pnlEarth, "world rotation 1", true).Play();
		globe.flag = UI("imgGlobeFlag", globe.transform, typeof(Image));
		// Six flag sprites, kept in this order in flagImages.
		foreach (string country in new[] { "nl", "be", "de", "fr", "gb", "es" }) globe.flagImages.Add(new Sprite("flag_" + country));
		globe.GetComponent<Button>().onClick.AddListener(globe.SwapFlag);
		// The menu plane's clip is stored with playAutomatically false, so it doesn't start by
		// itself.
		Anim(UI("MainMenuPlane", main, typeof(Image), typeof(MainMenuPlaneAnimator)), "mm_plane_1");

		// Single player: level, game mode and its options.
		menu.pnlSingleplayer = UI("pnlSingleplayer", scroll).At(0, -450).Off();
		// The single-player panel starts off, so none of its buttons can be clicked until it is
		// turned on.
		Transform single = menu.pnlSingleplayer.transform;
		Label(single, "txtChooseLevel", "Kies een kaart", "Choose a map");
		// The two map buttons pass 0 and 1 to SelectLevel.
		Btn(single, "btnNetherlands", "Nederland", "The Netherlands", () => menu.SelectLevel(0));
		Btn(single, "btnEurope", "Europa", "Europe", () => menu.SelectLevel(1));
		Btn(single, "btnBackSingleplayer", "Terug", "Back", () => menu.MoveMenuTo(0));
		// The options panel sits 610 to the right inside the single-player panel. At world x 610
		// it is past OnScreen's 400, so it isn't printed even when its parent is active.
		menu.pnlGameOptions = UI("pnlGameOptions", single).At(610, 0);
		Transform options = menu.pnlGameOptions.transform;
		// The modes are numbered 0 Race, 1 Time Attack, 2 Survival.
		Btn(options, "btnRace", "Race", "Race", () => menu.SelectGameMode(0));
		Btn(options, "btnTimeAttack", "Tijdrace", "Time Attack", () => menu.SelectGameMode(1));
		Btn(options, "btnSurvival", "Overleven", "Survival", () => menu.SelectGameMode(2));
		// Race options start active and the other two mode panels start off, so Race is the setup
		// shown first.
		menu.pnlRaceOptions = UI("pnlRaceOptions", options);
		Label(menu.pnlRaceOptions.transform, "txtCheckpointsLabel", "Bestemmingen", "Destinations");
		// The checkpoint count starts at "1" and changes by -1 and +1 through SetCheckpointAmount.
		menu.txt_checkpoints = Label(menu.pnlRaceOptions.transform, "txt_checkpoints", "1").gameObject;
		Btn(menu.pnlRaceOptions.transform, "btnFewerCheckpoints", "-", null, () => menu.SetCheckpointAmount(-1));
		Btn(menu.pnlRaceOptions.transform, "btnMoreCheckpoints", "+", null, () => menu.SetCheckpointAmount(1));
		menu.pnlTimeAttackOptions = UI("pnlTimeAttackOptions", options).Off();
		Label(menu.pnlTimeAttackOptions.transform, "txtPlaytimeLabel", "Speeltijd", "Play time");
		// Play time starts at "1:00" and moves in steps of 30 through SetTimeAttackTime.
		menu.txt_playtime = Label(menu.pnlTimeAttackOptions.transform, "txt_playtime", "1:00").gameObject;
		Btn(menu.pnlTimeAttackOptions.transform, "btnLessTime", "-", null, () => menu.SetTimeAttackTime(-30));
		Btn(menu.pnlTimeAttackOptions.transform, "btnMoreTime", "+", null, () => menu.SetTimeAttackTime(30));
		menu.pnlSurvivalOptions = UI("pnlSurvivalOptions", options).Off();
		Label(menu.pnlSurvivalOptions.transform, "txtSurvivalInfo", "Elke bestemming geeft je extra tijd", "Each destination gives you extra time");
		// Start and Close belong to the options panel, not to a mode panel, so they stay visible
		// whichever mode is chosen.
		Btn(options, "btnStart", "Start", "Start", menu.StartGame);
		Btn(options, "btnCloseOptions", "Sluiten", "Close", menu.CloseGameOptions);

		// Multiplayer: the panels of ClientHUD; the mask hides them until the panel is shown.
		menu.pnlMultiplayer = UI("pnlMultiplayer", scroll, typeof(Mask)).At(0, -450);
		// Unlike its siblings at -450, this panel is left active. Only its position and the Mask
		// keep it out of view.
		Transform multi = menu.pnlMultiplayer.transform;
		// All four multiplayer sub-panels are built active. Choosing among them is left to
		// ClientHUD's methods.
		Transform joinOrHost = UI("JoinOrHost", multi).transform;
		Btn(joinOrHost, "btnSearchLobby", "Zoek een lobby", "Search a lobby", hud.searchLobbies);
		Btn(joinOrHost, "btnCreateLobby", "Maak een lobby", "Create a lobby", hud.createLobby);
		Btn(joinOrHost, "btnBackMultiplayer", "Terug", "Back", () => menu.MoveMenuTo(0));
		Transform search = UI("SearchLobby", multi).transform;
		Label(search, "txtOpenLobbies", "Open lobby's", "Open lobbies");
		Btn(search, "btnBackSearch", "Terug", "Back", hud.showHudWaiting);
		// Both lobby panels share one layout. Only the chat handler and the send button's name
		// differ: btnSend here, btnSendHost for the host.
		Transform inLobby = Lobby(multi, "InLobby", hud.sendLobbyChatMessage);
		Btn(inLobby, "btnLeaveLobby", "Verlaat lobby", "Leave lobby", hud.leaveLobby);
		Transform asHost = Lobby(multi, "InLobbyAsHost", hud.sendLobbyHostChatMessage);
		Btn(asHost, "btnStartGame", "Start het spel", "Start the game", hud.startGame);
		Btn(asHost, "btnCloseLobby", "Sluit lobby", "Close lobby", hud.closeLobby);

		// Settings, customisations and about: three panels in the same place.
		menu.pnlSettings = UI("pnlSettings", scroll).At(0, -450).Off();
		// Settings, customisations and about all sit at -450. The first and last two start off.
		Transform settings = menu.pnlSettings.transform;
		Label(settings, "txtSettings", "Instellingen", "Settings");
		Btn(settings, "btnCustomisations", "Aanpassen", "Customise", menu.ShowCustomisations);
		Btn(settings, "btnAbout", "Over", "About", menu.ShowAbout);
		Btn(settings, "btnBackSettings", "Terug", "Back", () => menu.MoveMenuTo(0));
		// This panel carries PlayerSettings. Its name field gets a RecieveName component
		// (NameField with true), and Save calls SetPlayerNameOptions.
		menu.pnlCustomisations = UI("pnlCustomisations", scroll, typeof(PlayerSettings)).At(0, -450).Off();
		Transform customisations = menu.pnlCustomisations.transform;
		PlayerSettings player = customisations.GetComponent<PlayerSettings>();
		Label(customisations, "txtYourName", "Jouw naam", "Your name");
		player.nameInputField = NameField(customisations, "inp_Name", true);
		Btn(customisations, "btnSaveName", "Opslaan", "Save", player.SetPlayerNameOptions);
		// A second plane picker with welcome false, whose scroll area is named pnlPlaneButtons.
		PlanePicker(UI("pnlPlanes", customisations).transform, "pnlPlaneButtons", "options", false);
		Btn(customisations, "btnBackCustomisations", "Terug", "Back", menu.ShowSettings);
		menu.pnlAbout = UI("pnlAbout", scroll).At(0, -450).Off();
		Label(menu.pnlAbout.transform, "txtAbout", "Vlieg je papieren vliegtuig naar elke bestemming.", "Fly your paper plane to every destination.");
		Btn(menu.pnlAbout.transform, "btnWebsite", "Website", "Website", () => menu.OpenURL("http://gamestudio.example"));
		Btn(menu.pnlAbout.transform, "btnBackAbout", "Terug", "Back", menu.ShowSettings);

		// Built as a root and moved here last. Until then it has no CanvasScaler root, and
		// OnScreen would not print it.
		welcome.transform.SetParent(canvas.transform, false);
		// The menu's transition is made last. With true it plays as the scene opens, and
		// MenuManager keeps it.
		menu.pnlTransition = Transition(canvas.transform, true).gameObject;
	}

	/// <summary>The name field: an InputField whose text shows in its child Text.</summary>
	static GameObject NameField(Transform parent, string name, bool recieveName)
	{
		// The InputField draws into its child Text. Only the customisations field gets
		// RecieveName; the welcome field passes false.
		GameObject go = UI(name, parent, typeof(Image), typeof(InputField));
		go.GetComponent<InputField>().textComponent = Label(go.transform, "Text", "");
		if (recieveName) go.AddComponent<RecieveName>();
		return go;
	}

	/// <summary>The plane choice: btn_SelectPlane (its image and name follow the plane) and the PlaneLoader's scroll area.</summary>
	static void PlanePicker(Transform parent, string loaderName, string clips, bool welcome)
	{
		// Builds the select button with an image child whose PlaneSkin gets every plane's main
		// sprite in planeId order, so _planes must exist first. The welcome flag picks which show
		// and hide methods the two buttons call.
		GameObject select = UI("btn_SelectPlane", parent, typeof(Image), typeof(Button), typeof(SelectPlaneButton));
		PlaneSkin skin = UI("Image", select.transform, typeof(Image), typeof(PlaneSkin)).GetComponent<PlaneSkin>();
		skin.planeSkin = _planes.Select(p => p.GetComponent<MainPlane>().planeMainImage).ToList();
		Label(select.transform, "Text", "Paper Plane");
		SelectPlaneButton selectButton = select.GetComponent<SelectPlaneButton>();
		select.GetComponent<Button>().onClick.AddListener(welcome ? (UnityAction)selectButton.ShowPlaneSelectWelcomeScreen : selectButton.ShowPlaneSelect);
		// The scroll area sits at (-365, -150) under a Mask. Its PlaneLoader gets the plane button
		// template, the select button and the Content child.
		GameObject area = UI(loaderName, parent, typeof(Mask), typeof(PlaneLoader), typeof(Animation)).At(-365, -150);
		selectButton.planeScrollArea = area;
		PlaneLoader loader = area.GetComponent<PlaneLoader>();
		loader.btnPrefab = _planeButton;
		loader.selectPlaneButton = select;
		loader.content = UI("Content", area.transform, typeof(MyContentFitter)).transform;
		// The close button starts off, so only the picker's own show method can make it clickable.
		selectButton.btn_closePlaneSelection = Btn(parent, "btn_closePlaneSelection", "Klaar", "Done", welcome ? (UnityAction)selectButton.HidePlaneSelectWelcomeScreen : selectButton.HidePlaneSelect).Off();
	}

	/// <summary>
	/// Builds one lobby panel: info text, chat text starting with "CHAT: " and a newline, a chat
	/// input, a send button and a joystick. Player.Show prints the newline as \n.
	/// </summary>
	static Transform Lobby(Transform parent, string name, UnityAction send)
	{
		Transform lobby = UI(name, parent).transform;
		Label(lobby, "txt_lobbyinfo", "");
		Label(lobby, "txt_chat", "CHAT: \n");
		GameObject input = UI("inp_chat", lobby, typeof(Image), typeof(InputField));
		input.GetComponent<InputField>().textComponent = Label(input.transform, "Text", "");
		Btn(lobby, name == "InLobby" ? "btnSend" : "btnSendHost", "Stuur", "Send", send);
		// Each lobby panel has its own child named "JoyStick", so Target needs NAME#N to tell them
		// apart.
		Joystick(lobby, JoystickPosition);
		return lobby;
	}

	/// <summary>What the game scenes share: camera, canvas, the HUD, the end, pause, countdown and transition panels.</summary>
	class Hud
	{
		/// <summary>
		/// txtTimer, txtScore and txtCheckpoint are filled through reflection in GameHud, so
		/// renaming any of them breaks that lookup.
		/// </summary>
		public GameObject canvas, txtDestination, txtTimer, txtScore, txtCheckpoint, txtVind, pnlPlaymode, pnlResume, pnlPause, pnlTransition, pnlCountdown, txtRecievePoints;
		public Animation recievePoints1, recieveTime1;
	}

	/// <summary>
	/// The HUD shared by both game scenes. The four callbacks come in as delegates because the
	/// manager they call is created after this returns.
	/// </summary>
	static Hud GameHud(UnityAction pause, UnityAction resume, UnityAction restart, UnityAction mainMenu)
	{
		Prefabs();
		Obj("Main Camera", null, typeof(Camera), typeof(CamScript)).At(0, 10, 0);
		Hud hud = new Hud { canvas = MakeCanvas() };
		hud.pnlPlaymode = UI("pnlPlaymode", hud.canvas.transform);
		Transform play = hud.pnlPlaymode.transform;
		// Each panel gets a bump animation and a value label. A "Time" panel writes its label to
		// txtTimer, while "Score" and "Checkpoint" map to txtScore and txtCheckpoint.
		foreach (string panel in new[] { "Time", "Score", "Checkpoint" })
		{
			GameObject container = UI("pnl" + panel, play, typeof(HudAnimation));
			Anim(container, "hud_bump");
			// GetField returns null for a name with no field, and SetValue then throws
			// NullReferenceException, so the labels and fields must match.
			typeof(Hud).GetField("txt" + panel.Replace("Time", "Timer")).SetValue(hud, Label(container.transform, "txt" + panel.Replace("Time", "Timer"), "").gameObject);
		}
		hud.txtDestination = Label(play, "txtDestination", "").gameObject;
		Anim(hud.txtDestination, "txtDestination_show");
		// The time indicator image sits inside its own mask under the play panel.
		UI("imgDestTimeIndicator", UI("maskDestTimeIndicator", play, typeof(Mask)).transform, typeof(Image));
		hud.txtVind = Label(play, "txtVind", "Vind de bestemming!", "Find the destination!").gameObject;
		hud.recievePoints1 = Anim(UI("recievePoints1", play), "recievePoints");
		hud.txtRecievePoints = Label(hud.recievePoints1.transform, "txtRecievePoints", "").gameObject;
		hud.recieveTime1 = Anim(UI("recieveTime1", play), "recieveTime");
		// The time reward label is fixed at "+5", while the points label starts empty and is
		// handed to the manager.
		Label(hud.recieveTime1.transform, "txtRecieveTime", "+5");
		Joystick(play, JoystickPosition);
		Btn(play, "btnPause", "Pauze", "Pause", pause);

		// pnlResume is the game-over panel. It pairs a label with an empty value field for score,
		// time and destinations.
		hud.pnlResume = UI("pnlResume", hud.canvas.transform);
		Transform end = hud.pnlResume.transform;
		Label(end, "txtEnd", "Einde van het spel", "Game over");
		foreach (string[] field in new[] { new[] { "Score", "Score", "TotalScore" }, new[] { "Tijd", "Time", "Time" }, new[] { "Bestemmingen", "Destinations", "Locations" } })
		{
			// For example "Locations" gives the label "txtLocationsLabel" and the value
			// "txtfld_Locations".
			Label(end, "txt" + field[2] + "Label", field[0], field[1]);
			Label(end, "txtfld_" + field[2], "");
		}
		// Restart and Main menu appear on both the end and pause panels. They are told apart as
		// btnRestart and btnRestartPause, and btnMainMenu and btnMainMenuPause.
		Btn(end, "btnRestart", "Opnieuw", "Restart", restart);
		Btn(end, "btnMainMenu", "Hoofdmenu", "Main menu", mainMenu);

		hud.pnlPause = UI("pnlPause", hud.canvas.transform);
		Label(hud.pnlPause.transform, "txtPaused", "Gepauzeerd", "Paused");
		Btn(hud.pnlPause.transform, "btnResume", "Verder", "Resume", resume);
		Btn(hud.pnlPause.transform, "btnRestartPause", "Opnieuw", "Restart", restart);
		Btn(hud.pnlPause.transform, "btnMainMenuPause", "Hoofdmenu", "Main menu", mainMenu);

		CountdownPanel countdown = UI("pnlCountdown", hud.canvas.transform, typeof(CountdownPanel)).GetComponent<CountdownPanel>();
		countdown.number3 = Label(countdown.transform, "number3", "3").gameObject;
		countdown.number2 = Label(countdown.transform, "number2", "2").gameObject;
		countdown.number1 = Label(countdown.transform, "number1", "1").gameObject;
		countdown.backgroundRight = UI("backgroundRight", countdown.transform);
		countdown.backgroundLeft = UI("backgroundLeft", countdown.transform);
		// Each countdown part gets a clip named after itself, for example "countdown_number3" or
		// "countdown_backgroundLeft".
		foreach (GameObject part in new[] { countdown.number3, countdown.number2, countdown.number1, countdown.backgroundRight, countdown.backgroundLeft }) Anim(part, "countdown_" + part.name);
		hud.pnlCountdown = countdown.gameObject;
		// The game scenes' transition plays as they open.
		hud.pnlTransition = Transition(hud.canvas.transform, true).gameObject;
		return hud;
	}

	static void Game()
	{
		GameManager manager = null;
		// The lambdas capture the variable, not its value, so the HUD buttons reach the manager
		// assigned on the next line.
		Hud hud = GameHud(() => manager.OpenPausePanel(), () => manager.ClosePausePanel(), () => manager.RestartGame(), () => manager.OpenMainMenu());
		manager = Obj("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
		manager.planes = _planes;
		manager.txtDestination = hud.txtDestination; manager.txtTimer = hud.txtTimer; manager.txtScore = hud.txtScore;
		manager.txtCheckpoint = hud.txtCheckpoint; manager.txtVind = hud.txtVind;
		manager.pnlPlaymode = hud.pnlPlaymode; manager.pnlResume = hud.pnlResume; manager.pnlPause = hud.pnlPause;
		manager.pnlTransition = hud.pnlTransition; manager.pnlCountdown = hud.pnlCountdown;
		manager.recievePoints1 = hud.recievePoints1; manager.txtRecievePoints = hud.txtRecievePoints; manager.recieveTime1 = hud.recieveTime1;
		manager.netherlands = _netherlands; manager.europe = _europe;

		// The arrow buttons steer the plane named Plane.
		Transform play = hud.pnlPlaymode.transform;
		// The arrow controls have an Image and a script but no Button, so Target can't find them
		// by a caption and they are reached by name.
		UI("btnUp", play, typeof(Image), typeof(ButtonUpScript));
		UI("btnDown", play, typeof(Image), typeof(ButtonDownScript));
		UI("btnLeft", play, typeof(Image), typeof(ButtonLeftScript));
		UI("btnRight", play, typeof(Image), typeof(ButtonRightScript));
		// The steered plane is the root named "Plane", separate from the prefab planes. It gets
		// the manager and the play panel's joystick.
		GameObject plane = Obj("Plane", null, typeof(SpriteRenderer), typeof(PlaneScript));
		plane.GetComponent<SpriteRenderer>().sprite = new Sprite("plane_arrows");
		plane.GetComponent<PlaneScript>().gameManager = manager;
		// This lookup depends on GameHud naming the joystick "JoyStick" under the play panel.
		plane.GetComponent<PlaneScript>().joystick = play.FindChild("JoyStick").GetComponent<JoystickScript>();
	}

	/// <summary>
	/// Same HUD as Game. One GameManager object carries both the manager and the controller, which
	/// get references to each other, and the controller gets the planes and the score row template.
	/// </summary>
	static void MultiplayerGame()
	{
		MultiplayerGameManager manager = null;
		Hud hud = GameHud(() => manager.OpenPausePanel(), () => manager.ClosePausePanel(), () => manager.RestartGame(), () => manager.OpenMainMenu());
		GameObject game = Obj("GameManager", null, typeof(MultiplayerGameManager), typeof(MultiplayerController));
		manager = game.GetComponent<MultiplayerGameManager>();
		MultiplayerController controller = game.GetComponent<MultiplayerController>();
		manager.controller = controller;
		controller.manager = manager;
		controller.planes = _planes;
		controller.prefabScorePanel = _scorePanel;
		manager.txtDestination = hud.txtDestination; manager.txtTimer = hud.txtTimer; manager.txtScore = hud.txtScore;
		manager.txtCheckpoint = hud.txtCheckpoint; manager.txtVind = hud.txtVind;
		manager.pnlPlaymode = hud.pnlPlaymode; manager.pnlResume = hud.pnlResume; manager.pnlPause = hud.pnlPause;
		manager.pnlTransition = hud.pnlTransition; manager.pnlCountdown = hud.pnlCountdown;
		manager.recievePoints1 = hud.recievePoints1; manager.txtReceivePoints = hud.txtRecievePoints; manager.recieveTime1 = hud.recieveTime1;
		manager.netherlands = _netherlands; manager.europe = _europe;
		UI("pnlEndScreen", hud.pnlResume.transform);
		// Here the manager already exists, so its method can be bound directly, unlike the HUD
		// callbacks above.
		Btn(hud.pnlResume.transform, "btnVisitSynolix", "Bezoek ons", "Visit us", manager.VisitSynolix);
	}
}
