using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

// The opponent is played through the plug-in's callbacks, as the phone delivers them.
public class MultiPlayerTest : SceneTest
{
	static List<string> Sent { get { return MPServices.Instance.m_sentMessages; } }

	/// <summary>
	/// The game number and opponent flag are given at each start because Host.Start keeps earlier
	/// preferences unless a setting overwrites them; settings passed in come after these and so
	/// take their place.
	/// </summary>
	static void StartMultiPlayer(params string[] settings)
	{
		Start("GamePlay", new string[] { "MultiPlayerGame=true", "MultiPlayerRoomId=room1", "GameNumber=0", "OpponentLeft=false" }.Concat(settings).ToArray());
	}

	static bool Receive(string message)
	{
		// Host.Event splits at most three words, so the whole message, which has no spaces,
		// reaches the callback as its value. The result is false once the run has ended.
		return Run("send OnTGGPGMessageRecieved " + message);
	}

	// Loses the random draw, so the opponent's start message opens Pack1 Level1, and solves it.
	static void PlayToTheEnd(int game)
	{
		Receive("0::" + game);
		// 1001 beats this side's draw, so this side waits for the start message, which asks for
		// level 1 of pack 1.
		Receive("1::" + game + "::1001");
		Receive("2::" + game + "::1::1");
		Run("wait 2");
		Drag("BlockGroup_1", 0, -2.86f);
		Drag("BlockGroup_2", 0, -2.38f);
		Drag("BlockGroup_3", -0.48f, -2.86f);
	}

	int Count(string text)
	{
		// n matches split the output into n + 1 pieces: two matches in "a x b x" give three
		// pieces, so the count is 2.
		return m_output.ToString().Split(text).Length - 1;
	}

	[Fact]
	public void ThePingsAreAnsweredAndTheHigherNumberPicksTheLevelAndSendsTheStart()
	{
		StartMultiPlayer();
		Run("wait 2");
		Assert.InRange(Sent.Count(m => m == "0::1"), 4, 6);
		Receive("0::1");
		Assert.Single(Sent, m => m.StartsWith("1::1::"));
		// -1 loses against this side's number, so this side picks a level and pack and sends the
		// start message.
		Receive("1::1::-1");
		string[] start = Sent.Single(m => m.StartsWith("2::")).Split("::");
		int level = int.Parse(start[2]), pack = int.Parse(start[3]);
		Assert.InRange(level, 1, 500);
		Assert.InRange(pack, 1, 3);
		// The test expects level files only for levels 1 and 2, so a higher pick logs a missing
		// file instead of loading groups.
		if (level > 2)
			Assert.Contains("Pack" + pack + "/Level" + level + ".txt not found", m_output.ToString());
		else
			Assert.NotEmpty(GameObject.FindGameObjectsWithTag("BlockGroup"));
	}

	[Fact]
	public void TheLowerNumberLoadsTheLevelOfTheStartMessageForItsOwnGameOnly()
	{
		StartMultiPlayer();
		Receive("1::1::1001");
		// A start for game 7 is not this game's, so nothing loads and no start is sent back.
		Receive("2::7::1::1");
		Assert.DoesNotContain(Sent, m => m.StartsWith("2::"));
		Assert.Empty(GameObject.FindGameObjectsWithTag("BlockGroup"));
		Receive("2::1::1::1");
		Run("wait 2");
		AssertAt(-2.9f, 0.3f, "BlockGroup_1");
	}

	[Fact]
	public void NoPingFor10SecondsOpensTheConnectionProblemScreen()
	{
		StartMultiPlayer();
		// The ping at 9 seconds restarts the count: 9 more seconds leave the screen closed, and
		// 1.5 more, 10.5 after the ping, open it.
		Run("wait 9");
		Receive("0::1");
		Run("wait 9");
		Assert.False(Opened("MultiPlayerConnectionProblemScreen"));
		Run("wait 1.5");
		Assert.True(Opened("MultiPlayerConnectionProblemScreen"));
		Assert.Equal("Network Disconnected", Text("Completed"));
	}

	[Fact]
	public void CompletingSendsTheTimeAndALongerOpponentTimeInMinutesWinsAHintAndTheFirstAchievement()
	{
		StartMultiPlayer();
		PlayToTheEnd(1);
		// Substring(6) drops the 3::1:: prefix, leaving this side's time, which must equal the
		// saved MyDuration.
		float mine = float.Parse(Sent.Single(m => m.StartsWith("3::1::")).Substring(6), CultureInfo.InvariantCulture);
		Assert.Equal(mine, PlayerPrefs.GetFloat("MyDuration"));
		Assert.True(Opened("MultiPlayerLevelCompletedScreen"));
		Assert.Equal("Waiting...", Text("OpponentScore"));
		// 125.5 is longer than this side's solving time, so this side wins; the first win adds a
		// hint and unlocks the first achievement.
		Receive("3::1::125.5");
		Assert.Equal("2.5 mins ", Text("OpponentScore"));
		Assert.Equal("Won", Text("Completed"));
		Assert.Equal(1, PlayerPrefs.GetInt("Wins"));
		Assert.Equal(2, PlayerPrefs.GetInt("hints"));
		Assert.Equal("Hints: 2", Text("TotalHints"));
		Assert.Equal(new string[] { "YOUR_ACHIEVEMENT_ID_1" }, MPServices.Instance.m_unlockedAchievements);
		Run("wait 5.1");
		Assert.Contains("FreeHintsDialog: play FreeHintsScreenAnimation2", m_output.ToString());
	}

	[Fact]
	public void AShorterOpponentTimeLosesAndCountsNoWinAndATimeForAnotherGameIsIgnored()
	{
		StartMultiPlayer("Wins=4");
		PlayToTheEnd(1);
		// A time for game 2 leaves the score waiting; only game 1's 0.5 seconds, shorter than this
		// side's time, is counted.
		Receive("3::2::0.5");
		Assert.Equal("Waiting...", Text("OpponentScore"));
		Receive("3::1::0.5");
		Assert.Equal("0.5 Secs", Text("OpponentScore"));
		Assert.Equal("Lost", Text("Completed"));
		Assert.Equal(4, PlayerPrefs.GetInt("Wins"));
		Assert.Empty(MPServices.Instance.m_unlockedAchievements);
		Assert.False(Opened("FreeHintsEarnedScreen"));
	}

	// The opponent's device may use another locale: the time goes with a decimal point both ways.
	[Fact]
	public void WhereTheLocaleWritesDecimalCommasTheTimeGoesWithAPointAndTheShorterOneStillWins()
	{
		UseDecimalComma();
		StartMultiPlayer();
		PlayToTheEnd(1);
		// The time sent must hold only digits and points, never a comma.
		Assert.Matches("^3::1::[0-9.]+$", Sent.Single(m => m.StartsWith("3::1::")));
		Receive("3::1::0.5");
		Assert.Equal("Lost", Text("Completed"));
	}

	[Theory]
	[InlineData("OnTGGPGRoomPeerStatusLeft", "p2", false, "Left Game")]
	[InlineData("OnTGGPGRoomStatusDisconnected", "room1", false, "Network Disconnected")]
	[InlineData("OnTGGPGRoomPeerStatusDisconnected", "p2", true, null)]
	public void AnOpponentGoneWhileWaitingOpensTheConnectionProblemScreen(string callback, string value, bool bPlaying, string shown)
	{
		StartMultiPlayer();
		// In the row with bPlaying the start message has come, so a peer disconnect during play
		// opens no screen; the other two rows are still waiting.
		if (bPlaying)
			Receive("2::1::1::1");
		Run("send " + callback + " " + value);
		Assert.Equal(shown != null, Opened("MultiPlayerConnectionProblemScreen"));
		if (shown != null)
			Assert.Equal(shown, Text("Completed"));
	}

	[Fact]
	public void TheLevelCompletedScreensButtons()
	{
		StartMultiPlayer();
		PlayToTheEnd(1);
		Receive("3::1::125.5");
		Press("RateButton");
		Press("ShareButton");
		Press("ShowAchievementsButton");
		Assert.Contains("Utilities: open the store page to rate", m_output.ToString());
		Assert.Contains("Utilities: share", m_output.ToString());
		Assert.Contains("MPServices: show achievements", m_output.ToString());
		Press("ChallengeAgainButton");
		Assert.Contains("0::2", Sent);
		PlayToTheEnd(2);
		// Press returns false when the button loads a scene the host does not hold, which ends the
		// run; the printed scene line shows which one was asked for.
		Assert.False(Press("NewOpponentButton"));
		Assert.Equal(1, Count("AdsPlugin: show interstitial"));
		Assert.Contains("MPServices: leave room room1", m_output.ToString());
		Assert.Contains("= scene MultiPlayerConnection", m_output.ToString());
		StartMultiPlayer();
		PlayToTheEnd(1);
		Assert.False(Press("NewOpponentButton"));
		Assert.Equal(1, Count("AdsPlugin: show interstitial"));
		StartMultiPlayer();
		PlayToTheEnd(1);
		Assert.False(Press("MenuButton"));
		Assert.Contains("= scene Menu", m_output.ToString());
		Assert.Equal(2, Count("AdsPlugin: show interstitial"));
	}

	[Fact]
	public void TheConnectionProblemScreensButtons()
	{
		StartMultiPlayer("selectedlevel=2");
		Run("send OnTGGPGRoomPeerStatusLeft p2");
		Press("RateButton");
		Press("ShareButton");
		Assert.Contains("Utilities: open the store page to rate", m_output.ToString());
		Assert.Contains("Utilities: share", m_output.ToString());
		Press("ReplayButton");
		Assert.Equal(2, PlayerPrefs.GetInt("selectedlevel"));
		// One GamePlay line comes from the start and one from the replay; the output grows across
		// starts, so the next count is 4.
		Assert.Equal(2, Count("= scene GamePlay"));
		StartMultiPlayer();
		Run("send OnTGGPGRoomPeerStatusLeft p2");
		Press("ChallengeAgainButton");
		Assert.True(PlayerPrefs.GetBool("MultiPlayerGame", false));
		Assert.Equal(4, Count("= scene GamePlay"));
		StartMultiPlayer();
		Run("send OnTGGPGRoomPeerStatusLeft p2");
		Assert.False(Press("NewOpponentButton"));
		Assert.Contains("= scene MultiPlayerConnection", m_output.ToString());
		StartMultiPlayer();
		Run("send OnTGGPGRoomPeerStatusLeft p2");
		Assert.False(Press("MenuButton"));
		Assert.Contains("AdsPlugin: show interstitial", m_output.ToString());
		Assert.Contains("= scene Menu", m_output.ToString());
	}

	[Fact]
	public void AnInvitationShowsTheInvitersNameForEightSecondsAndAcceptingItLeavesTheGame()
	{
		StartMultiPlayer();
		Run("send OnTGGPGGotInvitation Alice");
		Assert.Equal("Alice", Text("InviterName"));
		Assert.Contains("IncomingGameRequestDisplay: play IncomingGameAnimation", m_output.ToString());
		// The invitation must still be up at 7.9 seconds and withdrawn by 8.1.
		Run("wait 7.9");
		Assert.Equal(0, Count("play ReverseIncomingGameAnimation"));
		Run("wait 0.2");
		Assert.Equal(1, Count("play ReverseIncomingGameAnimation"));
		// Accepting from GamePlay ends the run on a scene change, after saving the flag and
		// leaving the room.
		Assert.False(Run("send PlayWithNewIncomingRequest"));
		Assert.True(PlayerPrefs.GetBool("AccceptNewRequestFromGamePlay", false));
		Assert.Contains("MPServices: leave room room1", m_output.ToString());
	}

	[Fact]
	public void OnThePackScreenACancelHidesTheInvitationAndAcceptingTakesTheNewInvite()
	{
		Start("PackageLevel");
		Run("send OnTGGPGGotInvitation Carol");
		Assert.Equal("Carol", Text("InviterName"));
		Run("send OnTGGPGGotInvitationCancelled Carol");
		Assert.Equal(1, Count("play ReverseIncomingGameAnimation"));
		Run("send PlayWithNewIncomingRequest");
		Assert.Contains("MPServices: accept the invitation", m_output.ToString());
	}

	[Theory]
	[InlineData("BeginnerButton", 1)]
	[InlineData("MediumButton", 2)]
	[InlineData("HardButton", 3)]
	[InlineData("AdvancedButton", 4)]
	[InlineData("OutOfBoxButton", 5)]
	public void APackButtonSavesThePackAndOpensLevelSelection(string button, int pack)
	{
		Start("PackageLevel");
		// Each button saves its pack number, 1 to 5, then asks for LevelSelection, which ends the
		// run.
		Assert.False(Press(button));
		Assert.Equal(pack, PlayerPrefs.GetInt("LevelsPack"));
		Assert.Contains("= scene LevelSelection", m_output.ToString());
	}

	[Fact]
	public void BackOrEscapeOpensTheMenuAndAConnectedRoomStartsAMultiPlayerGame()
	{
		Start("PackageLevel");
		Assert.False(Run("key Escape"));
		Start("PackageLevel");
		Assert.False(Press("BackButton"));
		Assert.Equal(2, Count("= scene Menu"));
		Start("PackageLevel");
		// Half a second after the room connects, the first ping for game 1 has gone to that room.
		Run("send OnTGGPGRoomStatusConnected room7", "wait 0.5");
		Assert.Contains("MPServices: send to room room7: 0::1", m_output.ToString());
	}
}
