/*
 * Builds the whole scene in code, in an order the scripts depend on. Build resets the game's
 * static fields and creates the projectile and virus objects. It then builds the node panel before
 * the player, the puzzle display, and finally the GameLogic object with its prefab and scene
 * references. It returns GameLogic without running a frame. Objects that should start hidden are
 * parked at y = -10000, scaled to zero or deactivated, which is exactly what Program.Visible tests
 * for. Two builders fill fields by reflection, so the AudioSource fields of Audio and the
 * TutorialClip fields of TutorialStuff are wired without being named here.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds in code the scene the engine would load from its scene file: the scene objects with the
/// game's scripts, their fields wired, and the prefabs. Art is blank: plain renderers, a small
/// placeholder mesh, silent clips. Objects are named as the scripts look them up, so tests can
/// reach them with GameObject.Find ("GameLogic", "Player", "MainCamera", "PuzzleDisplay",
/// "nodeUI", "mainMenu", "TutorialOption", "TimeTrialOption", "transitionTube", ...) or through
/// the fields of the returned GameLogic.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Empties the engine and builds the scene. No frame is run: the scripts' Start runs in the
	/// first Engine.Frame().
	/// </summary>
	public static GameLogic Build()
	{
		Engine.Clear();
		// The game's static fields outlive a scene; a new scene starts from their first values.
		GameLogic.state = GameState.Hub;
		GameLogic.transitionTime = 0;
		GameLogic.currentVirusNum = 0;

		// The projectile and virus start as ordinary objects so the panel and the player can be
		// given references to them; further down they are turned into prefabs with
		// Engine.MakePrefab.
		GameObject hackProjectile = Shown("HackProjectile", null, 0, 0, 0);
		hackProjectile.tag = "hackproj";
		GameObject virus = Shown("Virus", null, 0, 0, 0);
		// The virus gets a one-second silent clip on its own AudioSource.
		Sound(virus, 1);
		virus.AddComponent<Virus>();

		// The panel comes before the player, so its Update sees a skip of the count-in first and
		// blocks input before the player's Update would take Back as leaving.
		NodeUI nodeUI = BuildNodeUI(hackProjectile, virus);
		Player player = BuildPlayer(hackProjectile, virus);
		// The panel is built before the player exists, so its player reference is filled in
		// afterwards.
		nodeUI.player = player;

		GameObject display = Shown("PuzzleDisplay", null, 0, 0, 0);
		display.AddComponent<Quad>();
		// A collider only 0.01 deep lets the pointer ray hit the display face, and the background
		// sits 0.01 behind it.
		display.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.01f);
		GameObject background = Shown("PuzzleBackground", display, 0, 0, 0.01f);
		background.AddComponent<Quad>();
		// Zero scale and the -10000 parking keep the display hidden until GameLogic moves it.
		display.transform.localScale = Vector3.zero;
		display.transform.position = new Vector3(0, -10000, 0);

		GameLogic logic = new GameObject("GameLogic").AddComponent<GameLogic>();
		// The four node prefabs differ only in name; each one is built by NodePrefab below.
		logic.node1Prefab = NodePrefab("Node1");
		logic.node2Prefab = NodePrefab("Node2");
		logic.node3Prefab = NodePrefab("Node3");
		logic.node4Prefab = NodePrefab("Node4");
		logic.linkPrefab = LinkPrefab();
		logic.SecurityProgramPrefab = SecProgramPrefab();
		logic.MalwarePrefab = MalwarePrefab();
		logic.FlipQuadPrefab = FlipQuadPrefab();
		Engine.MakePrefab(hackProjectile);
		Engine.MakePrefab(virus);

		logic.transitionTube = BuildTransitionTube();
		logic.mainMenu = BuildMainMenu();
		logic.PuzzleDisplay = display;
		logic.PuzzleBackground = background;
		logic.player = player;
		logic.nodeUI = nodeUI;
		// The tutorial objects need the player, so they are built after it.
		logic.tutStuff = BuildTutorialStuff(player);
		logic.dataOrb = BuildDataOrb();
		logic.timer = BuildTimer();
		return logic;
	}

	static Player BuildPlayer(GameObject hackProjectile, GameObject virus)
	{
		GameObject go = new GameObject("Player");
		GameObject mainCamera = Child("MainCamera", go, 0, 0, 0);
		// Both cameras get a Glow11 component, but show reads the glow strength from MainCamera
		// only.
		Camera camera = mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<Glow11.Glow11>();
		GameObject otherCamera = Child("OtherCamera", go, 0, 0, 0);
		Camera camera2 = otherCamera.AddComponent<Camera>();
		otherCamera.AddComponent<Glow11.Glow11>();

		// The pointer sits at the camera's origin with no rotation of its own, so its ray starts
		// where the head is and points where the head faces.
		GameObject pointer = Child("pointer", mainCamera, 0, 0, 0);
		// The crosshair ring floats 8 units in front of the camera.
		GameObject crosshairObject = Shown("crosshair", mainCamera, 0, 0, 8);
		crosshairObject.AddComponent<Ring>();
		Crosshair crosshair = crosshairObject.AddComponent<Crosshair>();
		GameObject fullScreenColor = Shown("fullScreenColor", mainCamera, 0, 0, 0.5f);
		fullScreenColor.AddComponent<Quad>();
		// The full-screen colour starts fully transparent (alpha 0).
		fullScreenColor.renderer.material.color = Color.clear;

		GameObject pauseMenu = Shown("PauseMenu", null, 0, 0, 5);
		pauseMenu.AddComponent<Quad>();
		// The pause menu is built inactive, and show only mentions it while it is active.
		pauseMenu.SetActive(false);

		// The stats and HUD texts sit at the scene root, not under the camera, each with a Quad
		// child 0.01 behind it.
		tk2dTextMesh statsText = Text("statsText", null, 0, 0, 0);
		Shown("Quad", statsText.gameObject, 0, 0, 0.01f);
		tk2dTextMesh hudText = Text("playerHUDText", null, 0, 0, 0);
		Shown("Quad", hudText.gameObject, 0, 0, 0.01f);

		GameObject playerAudio = Child("PlayerAudio", go, 0, 0, 0);
		Audio audio = playerAudio.AddComponent<Audio>();
		// Every public AudioSource field of Audio gets its own child object, named after the
		// field, with a one-second silent clip. An AudioSource field added to Audio later is wired
		// with no change here; fields of other types stay unset.
		foreach (FieldInfo field in typeof(Audio).GetFields())
		{
			if (field.FieldType == typeof(AudioSource))
				field.SetValue(audio, Sound(Child(field.Name, playerAudio, 0, 0, 0), 1));
		}
		GameObject musicObject = Child("Music", go, 0, 0, 0);
		// Music carries a 4-second silent clip on its own AudioSource; the fields of its Audio
		// component are left unset, unlike those of PlayerAudio.
		Sound(musicObject, 4);
		Audio music = musicObject.AddComponent<Audio>();

		Player player = go.AddComponent<Player>();
		player.PlayerAudio = audio;
		player.Music = music;
		player.pointer = pointer;
		player.fullScreenColor = fullScreenColor;
		player.MainCamera = camera;
		player.OtherCamera = camera2;
		player.crosshair = crosshair;
		player.statsText = statsText;
		player.playerHUDText = hudText;
		player.HackProjectilePrefab = hackProjectile;
		player.VirusPrefab = virus;
		player.PauseMenu = pauseMenu;
		// This adds three 4-second silent tracks, named Track1 to Track3.
		for (int i = 1; i <= 3; i++)
			player.musicTracks.Add(Silence("Track" + i, 4));
		return player;
	}

	static NodeUI BuildNodeUI(GameObject hackProjectile, GameObject virus)
	{
		GameObject go = new GameObject("nodeUI");
		// Texts are placed by local offsets inside the panel: options left and right at y -0.2,
		// the name at the top at 0.6, the flavour text at the bottom at -0.6.
		tk2dTextMesh cpu = Text("CPUOption", go, -0.5f, -0.2f, 0);
		Text("CPUDescription", cpu.gameObject, 0, -3, 0);
		// The CPU and virus options each get a clickable button below them.
		Button(cpu.gameObject);
		Text("LevelIndicator", go, 0, 0.45f, 0);
		GameObject flavor = Shown("FlavorText", go, 0, -0.6f, 0);
		tk2dTextMesh flavorText = Text("FlavorTextText", flavor, 0, 0, 0);
		Text("NodeName", go, 0, 0.6f, 0);
		tk2dTextMesh virusOption = Text("VirusOption", go, 0.5f, -0.2f, 0);
		Text("VirusDescription", virusOption.gameObject, 0, -3, 0);
		Button(virusOption.gameObject);
		Text("NodeMoney", go, 0, 0.2f, 0);
		Text("PlayerMoney", go, 0, 0, 0);
		tk2dTextMesh note = Text("NewHackNote", go, 0, -0.35f, 0);
		Shown("UIQuad", note.gameObject, 0, 0, 0.01f);
		// The whole panel is parked below -5000, so its children's world y is also near -10000 and
		// show lists none of them until the panel is moved up.
		go.transform.position = new Vector3(0, -10000, 0);

		NodeUI nodeUI = go.AddComponent<NodeUI>();
		nodeUI.FlavorTextText = flavorText;
		nodeUI.HackProjectilePrefab = hackProjectile;
		nodeUI.VirusPrefab = virus;
		return nodeUI;
	}

	static void Button(GameObject option)
	{
		// Each button is a 6 by 3 quad with a matching 0.1-deep collider, one unit below its
		// option and 0.05 behind it.
		GameObject button = Shown("ButtonQuad", option, 0, -1, 0.05f);
		button.AddComponent<Quad>().size = new Vector2(6, 3);
		button.AddComponent<BoxCollider>().size = new Vector3(6, 3, 0.1f);
	}

	static TransitionTube BuildTransitionTube()
	{
		GameObject go = new GameObject("transitionTube");
		go.AddComponent<BoxCollider>().size = Vector3.one;
		GameObject endingPoint = Shown("endingPoint", go, 0, 0, 20);
		GameObject tube = Shown("tube", go, 0, 0, 10);
		// The tube is centred at z 10 and stretched 20 along z, halfway to endingPoint at z 20.
		tube.transform.localScale = new Vector3(1, 1, 20);
		GameObject quad = Shown("quad", go, 0, 0, 0);
		quad.AddComponent<Quad>();
		// x and y are flattened to zero while depth is kept, and the tube is also parked, so it
		// starts hidden two ways.
		go.transform.localScale = new Vector3(0, 0, 1);
		go.transform.position = new Vector3(0, -10000, 0);

		TransitionTube transitionTube = go.AddComponent<TransitionTube>();
		transitionTube.endingPoint = endingPoint;
		transitionTube.tube = tube;
		transitionTube.quad = quad;
		return transitionTube;
	}

	static MainMenu BuildMainMenu()
	{
		GameObject go = new GameObject("mainMenu");
		// The two options sit at x -3 and 3, each 2 wide, with colliders for the pointer ray. A
		// head at the origin looking along +z passes between them, so tests aim at one of them by
		// name.
		GameObject tutorial = Shown("TutorialOption", go, -3, 0, 0);
		tutorial.AddComponent<Quad>().size = new Vector2(2, 1);
		tutorial.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.2f);
		GameObject timeTrial = Shown("TimeTrialOption", go, 3, 0, 0);
		timeTrial.AddComponent<Quad>().size = new Vector2(2, 1);
		timeTrial.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.2f);
		tk2dTextMesh description = Text("Description", go, -3, -1.5f, 0);
		tk2dTextMesh timeTrialDescription = Text("TimeTrialDescription", go, 3, -1.5f, 0);
		// The menu sits 10 units ahead and is not parked, so it is the first thing shown.
		go.transform.position = new Vector3(0, 0, 10);

		MainMenu menu = go.AddComponent<MainMenu>();
		menu.Description = description;
		menu.TimeTrialDescription = timeTrialDescription;
		menu.TutorialOption = tutorial;
		menu.TimeTrialOption = timeTrial;
		return menu;
	}

	static TutorialStuff BuildTutorialStuff(Player player)
	{
		GameObject go = new GameObject("tutStuff");
		TutorialStuff tutStuff = go.AddComponent<TutorialStuff>();
		tutStuff.player = player;
		tutStuff.TutorialMusic = Silence("TutorialMusic", 3);
		FieldInfo[] fields = typeof(TutorialStuff).GetFields();
		foreach (FieldInfo field in fields)
		{
			// Every field whose name starts with TutorialClip gets a 3-second silent clip named
			// after the field.
			if (field.Name.StartsWith("TutorialClip"))
				field.SetValue(tutStuff, Silence(field.Name, 3));
		}
		for (int i = 0; i < 2; i++)
		{
			// i*40-20 puts the two 20 by 20 walls at x -20 and x 20, both 40 units ahead.
			GameObject wall = Shown("WallQuad" + i, go, i * 40 - 20, 0, 40);
			wall.AddComponent<Quad>().size = new Vector2(20, 20);
			tutStuff.wallQuads.Add(wall);
		}
		// Only the root is parked; the walls move with it.
		go.transform.position = new Vector3(0, -10000, 0);
		return tutStuff;
	}

	static DataOrb BuildDataOrb()
	{
		GameObject go = new GameObject("dataOrb");
		GameObject orb = Shown("orb", go, 0, 0, 0);
		go.transform.position = new Vector3(0, -10000, 0);
		DataOrb dataOrb = go.AddComponent<DataOrb>();
		dataOrb.orb = orb;
		return dataOrb;
	}

	static TimerDisplay BuildTimer()
	{
		GameObject go = new GameObject("timer");
		TimerDisplay timer = go.AddComponent<TimerDisplay>();
		// The two timer texts sit at z 0.9 and -0.9, one on each side of the timer; show reads
		// only the first.
		timer.texts.Add(Text("TimerText1", go, 0, 0.2f, 0.9f));
		timer.texts.Add(Text("TimerText2", go, 0, 0.2f, -0.9f));
		// Zero scale hides the timer from Visible until something scales it up.
		go.transform.localScale = Vector3.zero;
		return timer;
	}

	static GameObject NodePrefab(string name)
	{
		GameObject go = new GameObject(name);
		go.tag = "node";
		// The collider's radius of 3 is half the spheres' scale of 6.
		go.AddComponent<SphereCollider>().radius = 3;
		Sound(go, 1);
		Shown("OutSphere", go, 0, 0, 0).transform.localScale = Vector3.one * 6;
		GameObject inSphere = Shown("InSphere", go, 0, 0, 0);
		Shown("InSphereEndCap", inSphere, 0, 0, 1);
		inSphere.transform.localScale = Vector3.one * 6;
		inSphere.AddComponent<MeshFilter>().mesh = Placeholder();
		inSphere.AddComponent<QuickieNormalFlip>();
		// The inner sphere carries the placeholder mesh and a QuickieNormalFlip, and it starts
		// inactive.
		inSphere.SetActive(false);
		GameObject secSphere = Shown("SecSphere", go, 0, 0, 0);
		// The security sphere and the money text start at zero scale, so they are invisible until
		// scaled.
		secSphere.transform.localScale = Vector3.zero;
		tk2dTextMesh moneyText = Text("MoneyText", go, 0, 0, 2);
		Shown("Quad", moneyText.gameObject, 0, 0, 0.01f);
		moneyText.transform.localScale = Vector3.zero;

		Node node = go.AddComponent<Node>();
		node.MoneyText = moneyText;
		node.CaptureClip = Silence("Capture", 1);
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject LinkPrefab()
	{
		GameObject go = Shown("Link", null, 0, 0, 0);
		go.tag = "link";
		go.AddComponent<Link>();
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject SecProgramPrefab()
	{
		GameObject go = new GameObject("SecProgram");
		go.tag = "secprog";
		GameObject quad = Shown("Quad", go, 0, 0, 0);
		quad.AddComponent<Quad>();
		// Security programs are solid bodies slowed by a drag of 2; malware further down uses a
		// trigger collider instead.
		go.AddComponent<Rigidbody>().drag = 2;
		go.AddComponent<SphereCollider>().radius = 1;
		go.AddComponent<SecProgram>().Quad = quad;
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject MalwarePrefab()
	{
		GameObject go = Shown("Malware", null, 0, 0, 0);
		go.tag = "malware";
		GameObject quad = Shown("SecProgQuad", go, 0, 0, -0.01f);
		quad.AddComponent<Quad>();
		SphereCollider trigger = go.AddComponent<SphereCollider>();
		trigger.radius = 1;
		trigger.isTrigger = true;
		go.AddComponent<Malware>().secProgQuad = quad;
		Engine.MakePrefab(go);
		return go;
	}

	static GameObject FlipQuadPrefab()
	{
		GameObject go = Shown("FlipQuad", null, 0, 0, 0);
		go.tag = "flipquad";
		go.AddComponent<Quad>();
		Sound(go, 3);
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>
	/// An octahedron: the stand-in for the sphere mesh seen from inside.
	/// </summary>
	static Mesh Placeholder()
	{
		// The six vertices sit at ±0.5 on each axis, one unit across, like the unit scale the
		// spheres are stretched from.
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0, 0.5f, 0),
			new Vector3(0, -0.5f, 0), new Vector3(0, 0, 0.5f), new Vector3(0, 0, -0.5f) };
		mesh.uv = new Vector2[] { new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.25f, 1),
			new Vector2(0.25f, 0), new Vector2(0.75f, 0.5f), new Vector2(1, 0.5f) };
		// The 24 indices form 8 triangles: the first four all use vertex 2 (+y), the last four use
		// vertex 3 (-y).
		mesh.triangles = new int[] { 2, 4, 0, 2, 0, 5, 2, 5, 1, 2, 1, 4, 3, 0, 4, 3, 5, 0, 3, 1, 5, 3, 4, 1 };
		mesh.RecalculateNormals();
		return mesh;
	}

	static GameObject Child(string name, GameObject parent, float x, float y, float z)
	{
		GameObject go = new GameObject(name);
		// The parent is set before localPosition, so the coordinates are relative to the parent;
		// with no parent the object is at the root and local equals world.
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Shown(string name, GameObject parent, float x, float y, float z)
	{
		GameObject go = Child(name, parent, x, y, z);
		// The Renderer is plain, with no mesh or material set here.
		go.AddComponent<Renderer>();
		return go;
	}

	static tk2dTextMesh Text(string name, GameObject parent, float x, float y, float z)
	{
		return Shown(name, parent, x, y, z).AddComponent<tk2dTextMesh>();
	}

	static AudioSource Sound(GameObject go, float seconds)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		// The clip is named after the object that plays it.
		source.clip = Silence(go.name, seconds);
		return source;
	}

	static AudioClip Silence(string name, float seconds)
	{
		// This is one channel at 1000 samples per second, not streamed, so a length of 4 seconds
		// gives 4000 samples.
		return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
	}
}
