/*
 * Runs the game end to end under xUnit. Each test instance points Application.persistentDataPath
 * at a new temporary folder, captures console output, rebuilds the scene with Example.Build and
 * then sends commands through Example.Run. The Run helper asserts that every answer begins with
 * "t=", so an error line fails the test at once. Records are read directly from the temporary
 * folder by file name, and sounds are counted from the captured "sound: name" lines. Dispose
 * deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The game's state is static and shared, so tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the example does, in a temporary data folder, and drives it with
/// the example's commands.
/// </summary>
public class GameTests : IDisposable
{
  /// <summary>
  /// xUnit makes a new instance for each test, so each test gets its own folder and no records
  /// carry over between tests.
  /// </summary>
  private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
  private readonly StringWriter _speaker = new StringWriter();

  public GameTests()
  {
    // The path must be set before Build, because GlobalManager.Init inside Build reads the sound
    // and username records from it.
    Application.persistentDataPath = _dir;
    // Output is captured before Build, so every sound line from the whole test lands in _speaker.
    Console.SetOut(_speaker);
    Example.Build();
  }

  public void Dispose()
  {
    Directory.Delete(_dir, true);
  }

  private static void Run(params string[] commands)
  {
    foreach (string c in commands)
      Assert.StartsWith("t=", Example.Run(c));
  }

  private static Transform Player { get { return GameObject.Find("Player").transform; } }

  private static bool Shown(string name)
  {
    return GameObject.Find(name).GetComponent<Renderer>().enabled;
  }

  private string Record(string name)
  {
    string path = Path.Combine(_dir, name);
    // Gives null for a missing record, which lets tests assert that no death or sound record was
    // written.
    return File.Exists(path) ? File.ReadAllText(path) : null;
  }

  private int Count(string sound)
  {
    // After one push the output holds "sound: Push" followed by a newline once, so Count("Push")
    // is 1.
    return Regex.Matches(_speaker.ToString(), "sound: " + sound + "\n").Count;
  }

  // Starts a round; without blocks the climb goes as the holds say
  private static void Play(bool blocks = false)
  {
    ((GameObject)Resources.Load("Prefabs/Block")).GetComponent<Collider>().enabled = blocks;
    // The 15 frames after the click let play begin, since CanPlay is still false right after the
    // click.
    Run("click Start", "wait 15");
  }

  [Fact]
  public void StartButton_HidesMenuThenStartsPlayAndCountsIt()
  {
    Run("click Start");
    Assert.False(GlobalManager.DrawMainMenu);
    Assert.False(GlobalManager.CanPlay);
    Assert.False(Shown("Start"));
    // Play begins within 10 frames of the click, and the plays record then holds 1.
    Run("wait 10");
    Assert.True(GlobalManager.CanPlay);
    Assert.Equal("1", Record("plays"));
  }

  [Fact]
  public void Holding_PushesUpAndScoresOnePointSoundPerNewPoint()
  {
    Play();
    // Without holding, the player stays at y = 1, where Build placed it.
    Assert.Equal(1f, Player.position.y);
    Run("wait 20");
    Assert.Equal(1f, Player.position.y);
    // Eleven held frames lift the player above 3 and give a single push sound, not one for each
    // frame.
    Run("hold 11");
    Assert.True(Player.position.y > 3);
    Assert.Equal(1, Count("Push"));
    Assert.Equal("0p", GameObject.Find("Score").GetComponent<TextMesh>().text);

    // After 130 more frames the player is between 50 and 89, the score reads 1p, the light is off
    // and one Point sound has played.
    Run("wait 130");
    Assert.InRange(Player.position.y, 50, 89);
    Assert.Equal("1p", GameObject.Find("Score").GetComponent<TextMesh>().text);
    Assert.False(Player.GetComponent<Light>().enabled);
    Assert.Equal(1, Count("Point"));

    // Back under 45 units and up again: the point is not new
    Run("wait 100");
    Assert.Equal("0p", GameObject.Find("Score").GetComponent<TextMesh>().text);
    // Climbing to the point again restores 1p but plays no second Point sound.
    Run("hold 10", "wait 20");
    Assert.Equal("1p", GameObject.Find("Score").GetComponent<TextMesh>().text);
    Assert.Equal(1, Count("Point"));
  }

  [Fact]
  public void Climb_SpawnsBlocksAndTurnedWallsAheadAndRemovesThemBelow()
  {
    Play();
    WallBehaviour[] walls = UnityEngine.Object.FindObjectsOfType<WallBehaviour>();
    // Right after Play there are 6 blocks and 15 walls, and 10 of the walls sit at x = 30 or -30,
    // turned like Build's side walls; every block starts at y = 51 or higher.
    Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<BlockBehaviour>().Length);
    Assert.Equal(15, walls.Length);
    Assert.Equal(5, walls.Count(w => w.transform.position.x == 30 && w.transform.eulerAngles.y == 90));
    Assert.Equal(5, walls.Count(w => w.transform.position.x == -30 && w.transform.eulerAngles.y == 270));
    Assert.All(UnityEngine.Object.FindObjectsOfType<BlockBehaviour>(), b => Assert.True(b.InitYPos >= 51));

    // A hundred held frames take the player above 250. Every wall and block left is no more than
    // 100 units below the player, yet blocks still exist.
    Run("hold 100");
    float y = Player.position.y;
    Assert.True(y > 250);
    Assert.All(UnityEngine.Object.FindObjectsOfType<WallBehaviour>(), w => Assert.True(w.transform.position.y + 100 >= y));
    Assert.All(UnityEngine.Object.FindObjectsOfType<BlockBehaviour>(), b => Assert.True(b.InitYPos + 100 >= y));
    Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<BlockBehaviour>());
  }

  [Fact]
  public void GroundAfterClimbing_EndsRoundAndKeepsRecords()
  {
    // The name is set before the round, so the highscores record files the result as "Ann;0".
    GlobalManager.PlayerName = "Ann";
    Play();
    // A short hold and a long wait bring the player back down to the ground. That ends the round,
    // saves score 0, registers Ann, writes 1 to the deaths record and plays one Death sound.
    Run("hold 5", "wait 160");
    Assert.True(GlobalManager.GameOver);
    Assert.False(GlobalManager.CanPlay);
    Assert.True(Shown("Points"));
    Assert.True(Shown("Retry"));
    Assert.Equal("0", Record("score"));
    Assert.Equal("Ann;0\n", Record("highscores"));
    Assert.Equal("1", Record("deaths"));
    Assert.Equal(1, Count("Death"));
  }

  [Theory]
  [InlineData("hold 2", false, false)]
  [InlineData("hold 5", true, false)]
  [InlineData("hold 12", false, true)]
  public void Death_ComesOnlyByItsRules(string hold, bool godMode, bool dies)
  {
    // Cases: hold 2 is expected to survive, hold 5 survives because of GodMode, and hold 12 is
    // expected to die from a fall.
    Player.GetComponent<PlayerControl>().GodMode = godMode;
    Play();
    Run(hold, "wait 320");
    Assert.Equal(dies, Record("deaths") != null);
    // A fall 35 below the best height ends the round above the ground
    if (dies)
      Assert.True(GlobalManager.GameOver && Player.position.y > 5);
  }

  [Fact]
  public void Block_EndsRoundOnce()
  {
    // Play(true) leaves the block prefab's collider enabled, so blocks can end the round.
    Play(true);
    foreach (BlockBehaviour b in UnityEngine.Object.FindObjectsOfType<BlockBehaviour>())
      b.Slide = 0;
    // Low enough that the body falls back on the ground before the retry
    UnityEngine.Object.FindObjectsOfType<BlockBehaviour>()[0].InitYPos = 10;
    // With one block held still at y = 10 over the path, holding runs into it; the round ends, the
    // player is back at y = 0, and one death and one Death sound are recorded.
    Run("hold 100");
    Assert.True(GlobalManager.GameOver);
    Assert.Equal(0f, Player.position.y);
    Assert.Equal("1", Record("deaths"));
    Assert.Equal(1, Count("Death"));
  }

  [Fact]
  public void DeadRound_RetriesByItselfAfterTwoSeconds()
  {
    Play();
    Run("hold 5", "wait 160");
    Assert.True(GlobalManager.GameOver);
    // A hundred frames after game over a new round has begun by itself: plays is 2, the player is
    // back at 1, and no blocks or walls are left.
    Run("wait 100");
    Assert.False(GlobalManager.GameOver);
    Assert.True(GlobalManager.CanPlay);
    Assert.Equal("2", Record("plays"));
    Assert.Equal(1f, Player.position.y);
    Assert.Empty(UnityEngine.Object.FindObjectsOfType<BlockBehaviour>());
    Assert.Empty(UnityEngine.Object.FindObjectsOfType<WallBehaviour>());
  }

  [Fact]
  public void RetryButton_RestartsOnlyAfterGameOver()
  {
    Play();
    // Calling OnMouseUp during play changes nothing: plays stays 1 and ResetPlayer stays false.
    GameObject.Find("Retry").GetComponent<RetryButton>().OnMouseUp();
    Run("wait 10");
    Assert.Equal("1", Record("plays"));
    Assert.False(GlobalManager.ResetPlayer);

    Run("hold 5", "wait 160");
    Assert.True(GlobalManager.GameOver);
    // Clicking Retry after game over does not clear GameOver at once; 8 frames later it is
    // cleared, AutoRetry is off and a second play is counted.
    Run("click Retry");
    Assert.True(GlobalManager.GameOver);
    Run("wait 8");
    Assert.False(GlobalManager.GameOver);
    Assert.False(GlobalManager.AutoRetry);
    Assert.Equal(1f, Player.position.y);
    Assert.Equal("2", Record("plays"));
  }

  [Fact]
  public void BackKey_PausesAndResumesAndResumeButtonResumesLater()
  {
    Play();
    // esc pauses the round, and holding while paused leaves the player where it was.
    Run("hold 5", "esc");
    float y = Player.position.y;
    Run("hold 50");
    Assert.True(GlobalManager.Pause);
    Assert.Equal(y, Player.position.y);
    Assert.True(Shown("Resume"));

    // A second esc resumes at once and the player moves within one frame, while Resume keeps the
    // player still for 10 frames before the time scale is back at 1.
    Run("esc", "wait 1");
    Assert.False(GlobalManager.Pause);
    Assert.NotEqual(y, Player.position.y);

    Run("esc", "click Resume");
    Assert.False(GlobalManager.Pause);
    y = Player.position.y;
    Run("wait 10");
    Assert.Equal(y, Player.position.y);
    Run("wait 10");
    Assert.Equal(1f, Time.timeScale);
  }

  [Fact]
  public void BackKey_LeavesScreensToMenuAndQuitsFromMenu()
  {
    // On the highscores screen esc returns to the main menu, and on the points screen it does the
    // same; only on the main menu does it quit.
    Run("click Highscores", "esc");
    Assert.True(GlobalManager.DrawMainMenu);
    Assert.False(GlobalManager.ShowHighscores);
    Assert.False(Host.Quitting);

    GlobalManager.DrawMainMenu = false;
    GlobalManager.ShowPoints = true;
    Run("esc");
    Assert.True(GlobalManager.DrawMainMenu);
    Assert.False(GlobalManager.ShowPoints);
    Assert.False(Host.Quitting);

    Run("esc");
    Assert.True(Host.Quitting);
  }

  [Fact]
  public void HighscoresScreen_TakesTypedNameAndSavesItCleaned()
  {
    Run("click Highscores");
    Assert.True(GlobalManager.ShowHighscores);
    Assert.False(Shown("Start"));
    // The name becomes "Mü", then "Müx", then "Mü" after the backspace, then "Müge", and Save
    // makes ü plain, giving "Muge".
    Run("type Mü", "type x\\bge", "click Save");
    Assert.Equal("Muge", GlobalManager.PlayerName);
    Assert.Equal("Muge", GameObject.Find("Name").GetComponent<TextMesh>().text);

    // A new Build reads the saved username record back into PlayerName.
    Example.Build();
    Assert.Equal("Muge", GlobalManager.PlayerName);
  }

  [Fact]
  public void SaveButton_StripsBracketsAndMakesSpecialsPlain()
  {
    // Save drops the brackets, parentheses, angle brackets and semicolon and turns each special
    // letter into a plain one, giving "SuleGgIioa".
    GlobalManager.PlayerName = "(Şule);<Ğğ>[İıöä]";
    Run("click Save");
    Assert.Equal("SuleGgIioa", GlobalManager.PlayerName);
    Assert.Equal("SuleGgIioa", Record("username"));
  }

  [Fact]
  public void SoundButton_TogglesSoundOnlyOnHighscoresScreen()
  {
    // A click outside the highscores screen leaves sound on.
    Run("click Sound");
    Assert.True(GlobalManager.SoundsOn);
    Run("click Highscores", "click Sound", "wait 1");
    Assert.False(GlobalManager.SoundsOn);
    // The existence of the sound record is what means sound is off.
    Assert.NotNull(Record("sound"));
    Assert.Equal("Off", GameObject.Find("Sound").GetComponent<Renderer>().materials[0].mainTexture.name);

    Run("esc");
    Play();
    Run("hold 5");
    // With sound off, holding plays no push sound.
    Assert.Equal(0, Count("Push"));

    // After a rebuild, sound stays off because the record is still there; turning it back on
    // deletes the record.
    Example.Build();
    Assert.False(GlobalManager.SoundsOn);
    Run("click Highscores", "click Sound", "wait 1");
    Assert.True(GlobalManager.SoundsOn);
    Assert.Null(Record("sound"));
    Assert.Equal("On", GameObject.Find("Sound").GetComponent<Renderer>().materials[0].mainTexture.name);
  }

  [Fact]
  public void QuitButton_Quits()
  {
    Run("click Quit");
    Assert.True(Host.Quitting);
  }

  [Fact]
  public void Server_HidesAbove130()
  {
    Play();
    Assert.True(Shown("Server"));
    // Seventy-five held frames take the player above 130, and the Server is hidden from then on.
    Run("hold 75");
    Assert.True(Player.position.y > 130);
    Assert.False(Shown("Server"));
  }

  [Fact]
  public void RegScore_KeepsOneLineAName()
  {
    GlobalManager.PlayerName = "Ann";
    // Ann's second RegScore replaces her line but still files 3, because SaveScore keeps the best
    // score (1 is not above 3). Bob gets 3 as well, because the best-score record is not kept per
    // name.
    GlobalManager.SaveScore(3);
    GlobalManager.RegScore();
    GlobalManager.SaveScore(1);
    GlobalManager.RegScore();
    GlobalManager.PlayerName = "Bob";
    GlobalManager.RegScore();
    Assert.Equal("Ann;3\nBob;3\n", Record("highscores"));
  }
}
