using Xunit;

public class BootTests
{
	[Fact]
	public void NewPlayerBootsThroughTheIntroCartoonToLevelOne()
	{
		GameSession session = new GameSession();
		Assert.Contains("CartoonScene", session.BootOutput);
		Assert.True(Player.Id > 0);
	}
}
