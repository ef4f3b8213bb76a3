using PreviewLabs;
using Xunit;

public class MultiPlayerMessagesTest : SceneTest
{
	[Fact]
	public void ParseMessageHandsEachMessageToItsHandlerAndDropsOneWithTheWrongNumberOfFields()
	{
		Start("GamePlay", "MultiPlayerGame=true", "MultiPlayerRoomId=room");
		GameController game = (GameController)Host.s_controller;
		MPServices.Instance.m_sentMessages.Clear();

		// The extra ::7 field gives each message the wrong number of fields, so neither is
		// answered nor saved; the same messages without it are.
		MultiPlayerMessages.ParseMessage(MultiPlayerMessages.GetSendPingMessage(1) + "::7", game);
		MultiPlayerMessages.ParseMessage(MultiPlayerMessages.GetGameCompletedMessage(1, 42.5f) + "::7", game);
		Assert.Empty(MPServices.Instance.m_sentMessages);
		Assert.Equal(0f, PlayerPrefs.GetFloat("OpponentDuration"));

		MultiPlayerMessages.ParseMessage(MultiPlayerMessages.GetSendPingMessage(1), game);
		Assert.Matches("^1::1::[0-9]+$", Assert.Single(MPServices.Instance.m_sentMessages));
		MultiPlayerMessages.ParseMessage(MultiPlayerMessages.GetGameCompletedMessage(1, 42.5f), game);
		Assert.Equal(42.5f, PlayerPrefs.GetFloat("OpponentDuration"));
	}
}
