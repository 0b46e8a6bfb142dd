/*
 * Builds a scene of ground, three walls, player, score text, menu buttons, a name field and two
 * prefabs registered with Host, then drives it one command at a time. Main calls Build once and
 * then reads lines until input ends or Host.Quitting turns true. Each line goes to Run, which
 * turns hold, wait, click, esc and type into Host calls and then answers with Status. Status finds
 * the player and score text by the names Build gave them, so renaming either breaks every status
 * line. The helper shown gives every object a Renderer, which is what lets Status list the objects
 * currently shown.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the Unity host's part: builds the scene that the editor would hold, then feeds it the
/// user's commands from standard input, one a line, printing a status line after each.
/// </summary>
public static class Example
{
  public static void Main()
  {
    Build();
    string line;
    // Quitting is checked before reading, so a quit ends the loop without waiting for another
    // input line; a null from ReadLine means input has ended.
    while (!Host.Quitting && (line = Console.ReadLine()) != null)
      Console.WriteLine(Run(line));
  }

  // A new start: the game's static state begins anew, and the scene is built
  public static void Build()
  {
    // Build can run more than once (the tests call it again to start over), and GlobalManager.Init
    // reloads SoundsOn and PlayerName from whatever records are in the data folder at that moment.
    Host.Clear();
    GlobalManager.Init();

    GameObject ground = shown("Ground", new Vector3(0, -1, 27), new Vector3(60, 1, 60));
    ground.tag = "Ground";
    ground.AddComponent<Collider>();
    Transform back = shown("BackWall", new Vector3(0, 38, 57), new Vector3(60, 75, 1)).transform;
    Transform right = shown("RightWall", new Vector3(30, 38, 27), new Vector3(60, 75, 1)).transform;
    // The side walls have the back wall's shape turned 90 and 270 degrees about y, at x = 30 and x
    // = -30; the tests expect spawned side walls with the same x and angles.
    right.eulerAngles = new Vector3(0, 90, 0);
    Transform left = shown("LeftWall", new Vector3(-30, 38, 27), new Vector3(60, 75, 1)).transform;
    left.eulerAngles = new Vector3(0, 270, 0);

    GameObject player = shown("Player", new Vector3(0, 1, 27), Vector3.one);
    player.AddComponent<Rigidbody>();
    player.AddComponent<Collider>();
    // The audio source starts enabled only when sound is on, and Init reads that from whether the
    // sound record exists.
    player.AddComponent<AudioSource>().enabled = GlobalManager.SoundsOn;
    player.AddComponent<Light>();
    PlayerControl control = player.AddComponent<PlayerControl>();
    control.Ground = ground.transform;
    control.BackWall = back;
    control.RightWall = right;
    control.LeftWall = left;
    // The clip names are what the tests count in console lines of the form "sound: Push".
    control.Push = new AudioClip { name = "Push" };
    control.Point = new AudioClip { name = "Point" };
    control.Death = new AudioClip { name = "Death" };
    control.Reset = new AudioClip { name = "Reset" };

    GameObject score = shown("Score", new Vector3(-20, 0, 0), Vector3.one);
    score.AddComponent<TextMesh>();
    score.AddComponent<ScoreCounter>();
    // The score is shown while playing rather than with the main menu, because menu turns
    // ShowWhenNotPlaying off before setting ShowWhenPlaying.
    menu(score, m => m.ShowWhenPlaying = true);
    shown("Server", new Vector3(20, 0, 0), Vector3.one).AddComponent<Server>().Player = player.transform;

    // Buttons stand in a column at x = -40, one unit per row, away from the path at x = 0: rows 0
    // to 4 are menu buttons, Points and Name take 5 and 6, Save and Sound take 7 and 8.
    button<StartButton>("Start", 0);
    button<QuitButton>("Quit", 1);
    button<HighscoresButton>("Highscores", 2);
    // Retry and Resume keep the StaticMenu that button adds, but menu moves them from the
    // main-menu flag to the game-over and pause flags.
    menu(button<RetryButton>("Retry", 3).gameObject, m => m.ShowWhenGameOver = true);
    menu(button<ResumeButton>("Resume", 4).gameObject, m => m.ShowWhenPause = true);
    menu(shown("Points", new Vector3(-40, 5, 0), Vector3.one), m => m.ShowUntilReplay = true);

    // The highscores screen
    GameObject name = shown("Name", new Vector3(-40, 6, 0), Vector3.one);
    name.AddComponent<TextMesh>();
    name.AddComponent<NameText>();
    // Passing false means Save and Sound get no StaticMenu.
    button<SaveButton>("Save", 7, false);
    SoundButton sound = button<SoundButton>("Sound", 8, false);
    sound.On = new Texture { name = "On" };
    sound.Off = new Texture { name = "Off" };

    // Prefabs, out of the player's way until placed
    GameObject block = shown("Block", new Vector3(0, -100, 0), new Vector3(6, 2, 6));
    block.tag = "Block";
    block.AddComponent<Collider>();
    block.AddComponent<BlockBehaviour>();
    // The tests fetch this object back by the same path with Resources.Load.
    Host.AddPrefab("Prefabs/Block", block);
    GameObject wall = shown("Wall", Vector3.zero, new Vector3(60, 75, 1));
    wall.AddComponent<WallBehaviour>();
    Host.AddPrefab("Prefabs/Wall", wall);
  }

  // Runs one command and returns the status line, or what went wrong
  public static string Run(string line)
  {
    // Splitting at most once keeps the rest of the line, spaces included, as the argument: "type a
    // b" gives "a b". An empty line gives an empty command word, which falls to the
    // unknown-command answer.
    string[] words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1] : string.Empty;
    int n;
    switch (words[0])
    {
      case "hold":
      case "wait":
        if (!int.TryParse(arg, out n))
          return "not a number of frames: " + arg;
        // hold and wait share this loop, and only hold passes true to Frame; "hold 11" runs 11
        // frames unless a quit comes first.
        for (int i = 0; i < n && !Host.Quitting; i++)
          Host.Frame(words[0] == "hold");
        break;
      case "click":
        // Any false from Host.Click gives the error line instead of the status.
        if (!Host.Click(GameObject.Find(arg)))
          return "nothing clickable named " + arg;
        break;
      case "esc":
        Host.Frame(false, true);
        break;
      case "type":
        // The two characters backslash and b become a backspace, so "type x\bge" types x, erases
        // it and then types ge, as NameText handles '\b'.
        Host.Frame(false, false, arg.Replace("\\b", "\b"));
        break;
      default:
        return "unknown command: " + line;
    }
    return Status();
  }

  public static string Status()
  {
    Transform player = GameObject.Find("Player").transform;
    // Only enabled renderers are listed, each as its object name with its first material's texture
    // name in brackets when there is one, such as Sound[Off].
    string shownNames = string.Join(" ", UnityEngine.Object.FindObjectsOfType<Renderer>().Where(r => r.enabled).Select(r =>
      r.gameObject.name + (r.materials[0].mainTexture ? "[" + r.materials[0].mainTexture.name + "]" : "")));
    // Invariant culture keeps the decimal point a dot in t= and y= whatever the machine locale is.
    return string.Format(CultureInfo.InvariantCulture,
      "t={0:0.00} y={1:0.00} score={2} menu={3} play={4} over={5} pause={6} points={7} highscores={8} " +
      "sound={9} blocks={10} walls={11} name={12} shown: {13}",
      Time.time, player.position.y, GameObject.Find("Score").GetComponent<TextMesh>().text,
      GlobalManager.DrawMainMenu, GlobalManager.CanPlay, GlobalManager.GameOver, GlobalManager.Pause,
      GlobalManager.ShowPoints, GlobalManager.ShowHighscores, GlobalManager.SoundsOn,
      UnityEngine.Object.FindObjectsOfType<BlockBehaviour>().Length, UnityEngine.Object.FindObjectsOfType<WallBehaviour>().Length,
      GlobalManager.PlayerName, shownNames);
  }

  // An object with a renderer, at pos with that size
  private static GameObject shown(string name, Vector3 pos, Vector3 size)
  {
    GameObject go = new GameObject(name);
    go.transform.position = pos;
    go.transform.localScale = size;
    go.AddComponent<Renderer>();
    return go;
  }

  // A clickable button off the player's path; main menu buttons keep StaticMenu's default
  private static T button<T>(string name, int row, bool onMenu = true) where T : MonoBehaviour, new()
  {
    GameObject go = shown(name, new Vector3(-40, row, 0), Vector3.one);
    // Buttons take a MeshCollider, unlike the plain Collider on the ground, the player and the
    // block.
    go.AddComponent<MeshCollider>();
    if (onMenu)
      go.AddComponent<StaticMenu>();
    // The script is added last and returned, so callers can set its fields, such as Sound's
    // textures.
    return go.AddComponent<T>();
  }

  // Shows the object by another flag than the main menu's
  private static void menu(GameObject go, Action<StaticMenu> show)
  {
    // Reuses the StaticMenu that button added, or adds one to plain objects such as Score and
    // Points, then clears the main-menu flag before the callback sets the flag the object is shown
    // by.
    StaticMenu m = go.GetComponent<StaticMenu>() ?? go.AddComponent<StaticMenu>();
    m.ShowWhenNotPlaying = false;
    show(m);
  }
}
