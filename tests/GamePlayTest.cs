/*
 * Drives the GamePlay scene through the host and checks what a player would see: group positions,
 * texts, opened screens and saved preferences. Each test starts the scene with NAME=VALUE
 * settings, which become preferences or, for m_ names, fields of the controller. It then runs
 * drags, presses, keys and waits. Most tests use Pack1 Level1, whose tray and solution places are
 * listed above the class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

// Pack1 Level1: BlockGroup_1 (two across) solves at (0, -2.86) from the tray at (-2.9, 0.3), BlockGroup_2 (three across)
// at (0, -2.38) from (-1.3, 0.3), BlockGroup_3 (two up) at (-0.48, -2.86) from (0.3, 0.3); BlockGroup_4 is stone at (0, -1.9).
public class GamePlayTest : SceneTest
{
	/// <summary>
	/// Play's settings come after the fixed pack and level, and Host.Start applies them in order,
	/// so a later LevelsPack or selectedlevel overwrites these, as the creator test does with pack
	/// 5 level 3.
	/// </summary>
	static void Play(params string[] settings)
	{
		Start("GamePlay", new string[] { "LevelsPack=1", "selectedlevel=1" }.Concat(settings).ToArray());
		// Two seconds is 100 frames at the 0.02 step, which the first test shows is enough for the
		// groups to reach the tray.
		Run("wait 2");
	}

	[Fact]
	public void TheGroupsFlyInFromTheLeftToTheirTrayPlacesOverTheCellsUnderTheSolution()
	{
		Start("GamePlay", "LevelsPack=1", "selectedlevel=1");
		Assert.True(Position("BlockGroup_2").x < -9);
		Run("wait 2");
		AssertAt(-2.9f, 0.3f, "BlockGroup_1");
		AssertAt(-1.3f, 0.3f, "BlockGroup_2");
		AssertAt(0.3f, 0.3f, "BlockGroup_3");
		AssertAt(0, -1.9f, "BlockGroup_4");
		Assert.Equal(9, GameObject.FindGameObjectsWithTag("BlockEmpty").Length);
		Assert.Equal("Level: 1", Text("LevelText"));
	}

	[Fact]
	public void WhereTheLocaleWritesDecimalCommasTheLevelFileStillLoadsAndIsSavedWithPoints()
	{
		UseDecimalComma();
		Play();
		AssertAt(-2.9f, 0.3f, "BlockGroup_1");
		AssertAt(0, -1.9f, "BlockGroup_4");
		Assert.Contains(":blockgroup:_9_0_-1.9_-1_0_-1.9_-1", ((LevelInfo)Host.s_controller).GetAsString());
	}

	[Fact]
	public void AReleasedGroupSnapsToTheCellUnderIt()
	{
		Play();
		// The drop is 0.1 right of and 0.06 above the cell at (0, -2.86), and the group must end
		// exactly on that cell.
		Drag("BlockGroup_1", 0.1f, -2.8f);
		AssertAt(0, -2.86f, "BlockGroup_1");
	}

	[Fact]
	public void AGroupGoesBackAboveTheTrayOffScreenOffTheBoardPartlyOffItOrOverAnotherAndStaysInTheTray()
	{
		Play();
		// BlockGroup_3 goes onto BlockGroup_1's solution cell first, so the last target below is a
		// drop over another group.
		Drag("BlockGroup_3", 0, -2.86f);
		foreach (Vector3 to in new Vector3[] { new Vector3(-2.9f, 3.5f, 0), new Vector3(-3.5f, -2.86f, 0), new Vector3(0, -0.8f, 0), new Vector3(0.96f, -2.38f, 0), new Vector3(0, -2.86f, 0) })
		{
			Drag("BlockGroup_1", to.x, to.y);
			AssertAt(-2.9f, 0.3f, "BlockGroup_1");
		}
		Drag("BlockGroup_1", -2.9f, 2.0f);
		AssertAt(-2.9f, 2.0f, "BlockGroup_1");
	}

	[Theory]
	[InlineData(0, 1, true)]
	[InlineData(2, 2, false)]
	public void TheReadmeExampleCompletesPack1Level1AndSavesTheHighestLevelCompleted(int before, int after, bool unlocked)
	{
		// LevelsCompletedInPack1 keeps the highest level done: from 0 it becomes 1 and a new level
		// is unlocked, while from 2 it stays 2 with no unlock.
		Start("GamePlay", "LevelsPack=1", "selectedlevel=1", "LevelsCompletedInPack1=" + before);
		Run(File.ReadAllLines("solve-pack1-level1.txt"));
		Assert.True(Opened("LevelCompletedScreen"));
		AssertAt(-0.48f, -2.86f, "BlockGroup_3");
		Assert.Equal(after, PlayerPrefs.GetInt("LevelsCompletedInPack1"));
		Assert.Equal(unlocked, PlayerPrefs.GetBool("NewLevelUnlocked", false));
	}

	[Fact]
	public void AHintMovesATrayGroupOntoItsSolutionSendsBackTheGroupThereAndSpendsOne()
	{
		Play("hints=1");
		// BlockGroup_3 now covers BlockGroup_1's solution, so the hint must both move BlockGroup_1
		// there and send BlockGroup_3 back to its tray place.
		Drag("BlockGroup_3", 0, -2.86f);
		Press("HintButton");
		Run("wait 2");
		AssertAt(0, -2.86f, "BlockGroup_1");
		AssertAt(0.3f, 0.3f, "BlockGroup_3");
		Assert.Equal("0", Text("NumOfHints"));
		// The default of 1 makes this fail if the spent hint was never saved, since an absent key
		// would return 1, not 0.
		Assert.Equal(0, PlayerPrefs.GetInt("hints", 1));
	}

	[Fact]
	public void WithNoHintsLeftNothingMoves()
	{
		Play("hints=0");
		Press("HintButton");
		Run("wait 2");
		AssertAt(-2.9f, 0.3f, "BlockGroup_1");
		Assert.Equal("0", Text("NumOfHints"));
	}

	[Fact]
	public void ResetSendsEveryGroupBackToTheTray()
	{
		Play();
		Drag("BlockGroup_1", 0, -2.86f);
		Drag("BlockGroup_3", -0.48f, -2.86f);
		Press("ResetButton");
		Run("wait 2");
		AssertAt(-2.9f, 0.3f, "BlockGroup_1");
		AssertAt(0.3f, 0.3f, "BlockGroup_3");
	}

	[Fact]
	public void PauseStopsInputUntilContinuedAndEscapeOpensTheRatingScreen()
	{
		Play();
		Press("PauseButton");
		Assert.True(Opened("PauseScreen"));
		Drag("BlockGroup_1", 0, -2.86f);
		AssertAt(-2.9f, 0.3f, "BlockGroup_1");
		// The send event stands in for the pause screen's continue button; Host.Send hands it to
		// the controller when no plug-in delegate object is in the scene.
		Run("send ContinueFromPausedState");
		Drag("BlockGroup_1", 0, -2.86f);
		AssertAt(0, -2.86f, "BlockGroup_1");
		Run("key Escape");
		Assert.True(Opened("RatingScreen"));
	}

	[Fact]
	public void TheHelpScreenOpensOnce()
	{
		Start("GamePlay", "ShowHelp=1");
		Assert.True(Opened("HelpScreen"));
		Start("GamePlay");
		Assert.False(Opened("HelpScreen"));
	}

	[Fact]
	public void LoadLevelButtonOpensTheNextTestingLevel()
	{
		// m_bLevelTesting is set on the controller itself, since Host.Load converts the text true
		// to the field's bool; testinglevels stays a preference.
		Play("m_bLevelTesting=true", "testinglevels=1");
		Press("LoadLevelButton");
		Assert.Equal("Level: 2", Text("LevelText"));
		Assert.Equal(2, PlayerPrefs.GetInt("testinglevels"));
		Assert.Equal((TGBlockGroupTypes)2, GameObject.Find("BlockGroup_1").GetComponent<BlockGroup>().m_type);
	}

	// The creator's level, saved as a level file, loads with every group at its solution over the cells under it.
	[Fact]
	public void TheCreatorFillsTheBoardWithoutOverlapsAndLoadLevelReadsBackItsString()
	{
		Play("m_bCreateLevel=true", "m_nShapesForLevel=5");
		HashSet<string> cells = new HashSet<string>();
		GameObject[] groups = GameObject.FindGameObjectsWithTag("BlockGroup");
		Assert.Equal(6, groups.Length);
		foreach (GameObject group in groups)
			foreach (Transform block in group.GetComponentsInChildren<Transform>())
				if (block.tag == "Block")
				{
					// Block positions map back to grid cells of 0.48 from the corner at (-2.4,
					// -3.82): a block at (0, -2.86) gives column 5 and row 2. A second block on
					// the same cell makes Add return false.
					int col = Mathf.RoundToInt((block.position.x + 2.4f) / 0.48f), row = Mathf.RoundToInt((block.position.y + 3.82f) / 0.48f);
					Assert.InRange(col, 0, 10);
					Assert.InRange(row, 0, 7);
					Assert.True(cells.Add(col + "," + row));
				}
		// The level is written where Resources.Load looks, beside the program, and deleted in
		// finally so no later run loads it.
		string file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Pack5", "Level3.txt");
		File.WriteAllText(file, ((LevelInfo)Host.s_controller).GetAsString());
		try
		{
			Play("LevelsPack=5", "selectedlevel=3");
			Assert.Equal(cells.Count, GameObject.FindGameObjectsWithTag("BlockEmpty").Length);
			foreach (GameObject group in GameObject.FindGameObjectsWithTag("BlockGroup"))
				Assert.True(group.transform.position == group.GetComponent<BlockGroup>().m_solutionPosition);
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void TheSoundPreferenceGatesTheClipsAndTheMusicAndQuitEndsTheSessionLog()
	{
		Start("GamePlay", "SoundEnabled=false");
		Press("PauseButton");
		Run("send WorkOnBackgroundSounds");
		Assert.DoesNotContain("AudioSource: play", m_output.ToString());
		// Only PlayClipAtPoint prints AudioSource: play with no name, so no clip plays. The
		// controller's own source, named GameController, is told to stop.
		Assert.Contains("AudioSource GameController: stop", m_output.ToString());
		Start("GamePlay", "SoundEnabled=true");
		Press("PauseButton");
		Run("send WorkOnBackgroundSounds");
		Assert.Contains("AudioSource: play Button", m_output.ToString());
		Assert.Contains("AudioSource GameController: play Music", m_output.ToString());
		Host.Quit();
		Assert.Contains("Utilities: end session log", m_output.ToString());
	}

	[Fact]
	public void AMissingLevelFileIsLoggedAndLoadsNoGroups()
	{
		Start("GamePlay", "LevelsPack=2", "selectedlevel=9");
		Assert.Contains("Pack2/Level9.txt not found or not readable", m_output.ToString());
		Assert.Empty(GameObject.FindGameObjectsWithTag("BlockGroup"));
	}
}
