using Xunit;

public class StartTest
{
	[Fact]
	public void TitleOpensFromFormManager()
	{
		Commands commands = TestScene.Start();
		Assert.IsType<TitleForm>(TestScene.Top);
		Assert.Contains("QuickStart", commands.Run("show"));
	}
}
