using System.Collections.Generic;
using System.Linq;
using ElbetixTools;

/// <summary>
/// Game state shared by all scripts, and the records kept with FileOps as decimal text.
/// </summary>
public static class GlobalManager
{
  private const string PLAYSFILE = "plays";
  private const string SCOREFILE = "score";
  private const string HIGHSCOREFILE = "highscores";
  private const string USERFILE = "username";

  public static bool DrawMainMenu,
                     ResetPlayer,
                     CanPlay,
                     GameOver,
                     Pause,
                     ResumeTap,
                     AutoRetry,
                     ShowPoints,
                     ShowHighscores,
                     DestroyAll,
                     ReAlignCamera,
                     SoundsOn;

  public static int ScoreCount;
  public static string PlayerName;

  static GlobalManager()
  {
    Init();
  }

  // Sets the values that the game starts with
  public static void Init()
  {
    DrawMainMenu = true;
    // updateReset also runs on the first level start
    ResetPlayer = true;
    CanPlay = GameOver = Pause = ResumeTap = AutoRetry = ShowPoints = ShowHighscores = DestroyAll = ReAlignCamera = false;
    ScoreCount = 0;
    // The sound file existing means sound is off
    SoundsOn = !FileOps.CheckEx(SoundButton.SOUNDFILE);
    PlayerName = FileOps.CheckEx(USERFILE) ? FileOps.Read(USERFILE) : string.Empty;
  }

  // Counts a play
  public static void RegPlay()
  {
    int c = FileOps.CheckEx(PLAYSFILE) ? int.Parse(FileOps.Read(PLAYSFILE)) : 0;
    FileOps.Save(PLAYSFILE, (c + 1).ToString());
  }

  // Keeps the best score
  public static void SaveScore(int score)
  {
    if (!FileOps.CheckEx(SCOREFILE) || score > int.Parse(FileOps.Read(SCOREFILE)))
      FileOps.Save(SCOREFILE, score.ToString());
  }

  // Registers the best score under PlayerName, one "name;score" line a name
  public static void RegScore()
  {
    string best = FileOps.CheckEx(SCOREFILE) ? FileOps.Read(SCOREFILE) : "0";
    List<string> lines = FileOps.CheckEx(HIGHSCOREFILE)
      ? FileOps.Read(HIGHSCOREFILE).Split('\n').Where(l => l.Length > 0 && l.Split(';')[0] != PlayerName).ToList()
      : new List<string>();
    lines.Add(PlayerName + ";" + best);
    FileOps.Save(HIGHSCOREFILE, string.Join("\n", lines) + "\n");
  }

  public static void SaveUsername(string name)
  {
    FileOps.Save(USERFILE, name);
  }
}
