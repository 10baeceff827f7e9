/*
 * Smoke tests that start the game inside a disposable Play harness and check four things:
 * level-pack loading, the menu's gem and rank readout, solving level one by scripted drags, and
 * running a Host script. Scene state is read back as text from "show".
 */
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
	[Fact]
	public void LevelControllerLoadsThePacks ()
	{
		using (new Play ())
		{
			LevelPack first = LevelController.GetPack (1);
			Assert.Equal (5, first.levels.Count);
			Assert.Equal ("Food", first.levels [0].theme);
			Assert.Equal (new[] { "carrot", "grape" }, new[] { first.levels [0].word1, first.levels [0].word2 });
			Assert.Equal (35, LevelController.GetLevelPacks ().Count);
		}
	}

	[Fact]
	public void TheMenuShowsGemsAndRank ()
	{
		using (Play play = new Play ())
		{
			string shown = play.Run ("show");
			Assert.StartsWith ("MenuScene", shown);
			Assert.Contains ("gemText (0, 0) scale 1 rot 0 \"70\"", shown);
			Assert.Contains ("rankText (0, 0) scale 1 rot 0 \"Newbie\"", shown);
		}
	}

	[Fact]
	public void DraggingTheLastTwoTilesSolvesLevelOne ()
	{
		using (Play play = new Play ("PlayScene"))
		{
			string shown = play.Run ("wait 1", "show");
			Assert.Contains ("levelText (0, 0) scale 1 rot 0 \"Level: 1\"", shown);
			Assert.Contains ("name (0, 0) scale 1 rot 0 \"Food\"", shown);
			// Counts the lines of the "show" dump that start with each clone name: 10 board tiles
			// and 14 tile holders for level one.
			Assert.Equal (10, shown.Split ('\n').Count (l => l.StartsWith ("BoardTile(Clone)")));
			Assert.Equal (14, shown.Split ('\n').Count (l => l.StartsWith ("TileHolder(Clone)")));
			Assert.Contains ("Letter (2.31, -3.75) scale 1 rot 0 \"C\"", shown);
			Assert.Contains ("Letter (-2.31, -2.95) scale 1 rot 0 \"A\"", shown);

			// After two Tutorial.Next presses, the drags start at the C and A letter positions
			// asserted above and drop each letter on a board point. The final wait lets the win
			// register.
			play.Run ("press Tutorial.Next", "press Tutorial.Next", "drag 2.31 -3.75 -0.81 2.46", "drag -2.31 -2.95 -0.04 0.92", "wait 1");
			Assert.True (Play.Find<GameManager> ().won);
			// The level text only reads "Level: 2" after this longer wait. Progress is then
			// expected in 1levelPackData.gd in the harness data folder.
			play.Run ("wait 8");
			Assert.Equal ("Level: 2", Play.Text ("levelText"));
			Assert.True (File.Exists (Path.Combine (play.Data, "1levelPackData.gd")));
		}
	}

	[Fact]
	public void TheHostRunsAScriptFromTheFirstLoad ()
	{
		StringWriter output = new StringWriter ();
		using (new Play ())
		{
			// The script loads a scene, skips a '#' comment line and shows the scene, so the
			// output begins with the loaded scene's name.
			new Host (output).Run (new StringReader ("load FinePrint\n# a comment\nshow\n"));
		}
		Assert.StartsWith ("FinePrint", output.ToString ());
	}
}
