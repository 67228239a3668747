using Xunit;

public class HomeTests
{
	[Fact]
	public void LevelButtonLeadsToLevelSelect()
	{
		string output = new Play().Run("click levelButton", "wait 2", "show");
		Assert.Contains("scene LevelSelect", output);
	}

	[Fact]
	public void LoadDuringLoadIsRefused()
	{
		// The second click asks for Credits while level1 loads: only level1 is reached.
		string output = new Play().Run("click playButton", "click creditsButton", "wait 3", "show");
		Assert.Contains("scene level1", output);
		Assert.DoesNotContain("scene Credits", output);
	}

	[Fact]
	public void EscapeQuits()
	{
		string output = new Play().Run("key Escape", "show");
		Assert.Contains("Application.Quit", output);
	}
}
