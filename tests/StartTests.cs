using System.Linq;
using Xunit;

/// <summary>The start: splash sprites fade in and out, the intro cutscene plays, then the main menu.</summary>
public class StartTests
{
	[Fact]
	public void SplashFadesThenIntroCutsceneThenMainMenu()
	{
		using PlayerSession s = new PlayerSession();
		s.Run("wait 0.3");
		string first = s.Show().Single(l => l.StartsWith("splashsprite1 "));
		float alpha = float.Parse(first.Substring(first.LastIndexOf('=') + 1), System.Globalization.CultureInfo.InvariantCulture);
		Assert.InRange(alpha, 0.1f, 0.9f);
		Assert.Equal("SplashScene", s.Scene);

		// Without cheats a click does not skip the splash: sprite 1 is still fading in.
		s.Run("click 512 384");
		Assert.Contains(s.Show(), l => l.StartsWith("splashsprite1 ") && !l.EndsWith("alpha=0"));

		Assert.True(s.WaitForScene("CutScene", 8));
		Assert.True(s.WaitForScene("MainMenuScene", 120));
		Assert.Empty(s.Errors);
	}
}
