// The host's part: the GamePlay and PackageLevel scenes, which Unity would load from scene files, built in code with
// blank placeholder prefabs. Buttons lie in one row at pixel y 40, pixel x 50 + 90 i, in the order given here.
using UnityEngine;

/// <summary>
/// Each object made here joins the scene at once; those passed to Prefab are taken out again, so
/// only their Instantiate copies, named with (Clone), take part in frames, finds and raycasts.
/// </summary>
public static class Scenes
{
	// Per shape, the cells right and up from the group's origin; 8 and 9 are the stone specials.
	static readonly int[][] s_shapes = {
		new int[] { 0, 0 }, new int[] { 0, 0, 1, 0 }, new int[] { 0, 0, 0, 1 }, new int[] { 0, 0, 1, 0, 2, 0 },
		new int[] { 0, 0, 1, 0, 0, 1 }, new int[] { 0, 0, 1, 0, 0, 1, 1, 1 }, new int[] { 0, 0, 1, 0, 2, 0, 1, 1 },
		new int[] { 0, 0, 0, 1, 0, 2 }, new int[] { 0, 0 }, new int[] { 0, 0, 1, 0 }
	};

	public static GameController GamePlay()
	{
		MakeCamera();
		GameObject o = Make("GameController", "GameController", Vector3.zero, null);
		o.AddComponent<AudioSource>().clip = new AudioClip { name = "Music" };
		// AddComponent runs the controller's Awake and OnEnable at once, before the fields below
		// are set, so only Start, on the host's first frame, sees them; the AudioSource above is
		// added first so it already exists during Awake.
		GameController c = o.AddComponent<GameController>();
		c.m_buttonAudioClip = new AudioClip { name = "Button" };
		c.m_hintAudioClip = new AudioClip { name = "Hint" };
		c.m_pickAudioClip = new AudioClip { name = "Pick" };
		c.m_wrongMoveAudioClip = new AudioClip { name = "WrongMove" };
		// The screens stay tagged Untagged so that Host.Show reports each copy, named with
		// (Clone), as opened.
		c.m_ratingScreenPrefab = Prefab(Make("RatingScreen", "Untagged", Vector3.zero, null));
		c.m_pauseScreenPrefab = Prefab(Make("PauseScreen", "Untagged", Vector3.zero, null));
		c.m_helpPrefab = Prefab(Make("HelpScreen", "Untagged", Vector3.zero, null));
		c.m_LevelCompletedScreen = Prefab(Make("LevelCompletedScreen", "Untagged", Vector3.zero, null));
		c.m_storeScreenPrefab = Prefab(Make("StoreScreen", "Untagged", Vector3.zero, null));
		c.m_blockEmptyPrefab = Prefab(Box("BlockEmpty", "BlockEmpty", Vector3.zero, null));
		// Indexed by type: prefab i is the group of shape i, which the special lines below rely
		// on.
		c.m_groupTypePrefabs = new GameObject[s_shapes.Length];
		for (int type = 0; type < s_shapes.Length; type++)
			c.m_groupTypePrefabs[type] = Prefab(Group(type));
		// Types 0 to 7 pass, since Group marks only types below 8 moveable; both fields then refer
		// to one array.
		c.m_shapePrefabs = c.m_ShapesTobePlaced = System.Array.FindAll(c.m_groupTypePrefabs, p => p.GetComponent<BlockGroup>().m_bMoveable);
		c.m_SpecialPrefabs = new GameObject[] { c.m_groupTypePrefabs[8] };
		c.m_SpecialPrefabs2 = new GameObject[] { c.m_groupTypePrefabs[9] };
		c.m_emptyBlockHolder = Make("EmptyBlockHolder", "Untagged", Vector3.zero, null);
		c.m_EmptyCellHolder = Make("EmptyCellHolder", "Untagged", Vector3.zero, null);
		c.m_LevelText = Text("LevelText", null);
		c.m_LevelTextShadow = Text("LevelTextShadow", null);
		c.m_NumOfHintTxt = Text("NumOfHints", null);
		c.m_pleaseWaitTM = Text("PleaseWait", null);
		c.m_debugMessageTM = Text("DebugMessages", null);
		// An inactive object drops out of Engine.Active, so Show never prints this text.
		c.m_debugMessageTM.gameObject.SetActive(false);
		c.m_Hand = Make("Hand", "Untagged", Vector3.zero, null);
		c.m_BlinkMaterial = new Material { name = "Blink" };
		c.m_blockMaterials = new Material[] { new Material { name = "Red" }, new Material { name = "Green" }, new Material { name = "Blue" } };
		c.m_StoneMaterial = new Material { name = "Stone" };
		c.m_emptyMat = new Material { name = "Empty" };
		c.m_emptyMat2 = new Material { name = "Empty2" };
		c.m_hintButtons = Make("HintButtons", "Untagged", Vector3.zero, null);
		c.m_multiPlayerIcons = Make("MultiPlayerIcons", "Untagged", Vector3.zero, null);
		// Pixel x is 50 + 90 i: Pause 50, Hint 140, Reset 230, LoadLevel 320, all at pixel y 40; z
		// -2 puts them nearer the camera than the blocks at z -1.
		GameObject[] buttons = Buttons(null, -2, "PauseButton", "HintButton", "ResetButton", "LoadLevelButton");
		// The parent setter keeps the world position, so the hint button stays at pixel x 140 but
		// is now shown or hidden with m_hintButtons.
		buttons[1].transform.parent = c.m_hintButtons.transform;
		c.m_LvlTestingButton = buttons[3];
		c.m_incomingGameRequestDisplay = IncomingGameRequestDisplay();
		c.m_multiPlayerLevelCompletedPrefab = MultiPlayerLevelCompletedScreen();
		c.m_multiPlayerConnectionProblemPrefab = MultiPlayerConnectionProblemScreen();
		return c;
	}

	public static PackageLevelController PackageLevel()
	{
		MakeCamera();
		PackageLevelController c = Make("PackageLevel", "Untagged", Vector3.zero, null).AddComponent<PackageLevelController>();
		c.m_buttonAudioClip = new AudioClip { name = "Button" };
		c.m_incomingGameRequestDisplay = IncomingGameRequestDisplay();
		// Back 50, Beginner 140, Medium 230, Hard 320, Advanced 410, OutOfBox 500, all at pixel y
		// 40.
		Buttons(null, -2, "BackButton", "BeginnerButton", "MediumButton", "HardButton", "AdvancedButton", "OutOfBoxButton");
		return c;
	}

	static GameObject MultiPlayerLevelCompletedScreen()
	{
		GameObject screen = Make("MultiPlayerLevelCompletedScreen", "Untagged", new Vector3(0, 0, -3), null);
		MultiPlayerLevelCompletedScreenController c = screen.AddComponent<MultiPlayerLevelCompletedScreenController>();
		c.m_myScoreTM = Text("MyScore", screen.transform);
		c.m_opponentScoreTM = Text("OpponentScore", screen.transform);
		c.m_levelTM = Text("Level", screen.transform);
		c.m_completedTM = Text("Completed", screen.transform);
		// Relative to the screen these sit at local z 0, so a copy placed at z -3 puts them a unit
		// nearer the camera than GamePlay's row at z -2: their 0.6 boxes face the camera at 6.7
		// against 7.7, so a touch where the rows overlap hits this one.
		Buttons(screen.transform, -3, "MenuButton", "RateButton", "ReplayButton", "ShareButton", "NewOpponentButton", "ChallengeAgainButton", "ShowAchievementsButton");
		// Made as its own root rather than a child of the screen, so a copy of the screen keeps
		// pointing at this prefab instead of at a copy of it.
		GameObject hints = Make("FreeHintsEarnedScreen", "Untagged", Vector3.zero, null);
		FreeHintsEarnedScreenController h = hints.AddComponent<FreeHintsEarnedScreenController>();
		h.m_numberOfHintsEarnedTM = Text("HintsEarned", hints.transform);
		h.m_reasonLine1TM = Text("ReasonLine1", hints.transform);
		h.m_reasonLine2TM = Text("ReasonLine2", hints.transform);
		h.m_totalNumberHintsTM = Text("TotalHints", hints.transform);
		h.m_dialog = Make("FreeHintsDialog", "Untagged", Vector3.zero, hints.transform);
		h.m_dialog.AddComponent<Animation>();
		c.m_freeHintsScreenPrefab = Prefab(hints);
		return Prefab(screen);
	}

	static GameObject MultiPlayerConnectionProblemScreen()
	{
		GameObject screen = Make("MultiPlayerConnectionProblemScreen", "Untagged", new Vector3(0, 0, -3), null);
		MultiPlayerConnectionProblemScreenController c = screen.AddComponent<MultiPlayerConnectionProblemScreenController>();
		c.m_levelTM = Text("Level", screen.transform);
		c.m_completedTM = Text("Completed", screen.transform);
		// The same row as the completed screen without ShowAchievementsButton, so Menu is at pixel
		// x 50 through ChallengeAgain at 500.
		Buttons(screen.transform, -3, "MenuButton", "RateButton", "ReplayButton", "ShareButton", "NewOpponentButton", "ChallengeAgainButton");
		return Prefab(screen);
	}

	static GameObject IncomingGameRequestDisplay()
	{
		GameObject display = Make("IncomingGameRequestDisplay", "Untagged", Vector3.zero, null);
		display.AddComponent<Animation>();
		display.AddComponent<IncomingGameRequestDisplayController>().m_name = Text("InviterName", display.transform);
		return display;
	}

	static void MakeCamera()
	{
		// Tagged MainCamera so that Camera.main finds it; at z -10 its rays start behind every
		// object made here, as Raycast only takes faces at a distance of zero or more.
		Make("Main Camera", "MainCamera", new Vector3(0, 0, -10), null).AddComponent<Camera>();
	}

	// A group's origin is on its first block; its blocks are 0.48 boxes.
	static GameObject Group(int type)
	{
		GameObject group = Make("Shape" + type, "BlockGroup", new Vector3(0, 0, -1), null);
		BlockGroup blockGroup = group.AddComponent<BlockGroup>();
		blockGroup.m_type = (TGBlockGroupTypes)type;
		blockGroup.m_bMoveable = type < (int)TGBlockGroupTypes.BLOCKGROUP_MOVEABLE_START;
		for (int i = 0; i < s_shapes[type].Length; i += 2)
			Box("Block", "Block", new Vector3(0.48f * s_shapes[type][i], 0.48f * s_shapes[type][i + 1], -1), group.transform);
		return group;
	}

	static GameObject[] Buttons(Transform parent, float z, params string[] names)
	{
		GameObject[] buttons = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			buttons[i] = Make(names[i], "Button", new Vector3(-2.7f + 0.9f * i, -4.4f, z), parent);
			// Scale leaves the button's own position alone; its 0.6 box is what a ray must fall
			// in, 60 pixels wide around the centre.
			buttons[i].transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			buttons[i].AddComponent<Renderer>();
			buttons[i].AddComponent<ButtonState>();
		}
		return buttons;
	}

	static GameObject Box(string name, string tag, Vector3 position, Transform parent)
	{
		GameObject box = Make(name, tag, position, parent);
		box.transform.localScale = new Vector3(0.48f, 0.48f, 0.48f);
		box.AddComponent<Renderer>();
		return box;
	}

	static TextMesh Text(string name, Transform parent)
	{
		return Make(name, "Untagged", Vector3.zero, parent).AddComponent<TextMesh>();
	}

	static GameObject Make(string name, string tag, Vector3 position, Transform parent)
	{
		GameObject o = new GameObject(name);
		o.tag = tag;
		// The parent is set before the position, so the position passed in is a world position
		// even under a parent.
		o.transform.parent = parent;
		o.transform.position = position;
		return o;
	}

	static GameObject Prefab(GameObject prefab)
	{
		Engine.MakePrefab(prefab);
		return prefab;
	}
}
