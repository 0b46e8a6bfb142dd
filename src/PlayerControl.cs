using System;
using UnityEngine;

/// <summary>
/// Drives the player through one round: hover, push, score, death, auto retry and reset, and keeps
/// blocks and walls spawned ahead of the climb.
/// </summary>
public class PlayerControl : MonoBehaviour
{
  /// <summary>
  /// File name under which the death count is kept as decimal text.
  /// </summary>
  private const string DEATHFILE = "deaths";

  // If its true, the character never dies on a crash
  public bool GodMode;

  // Private variables
  private bool _push,

               // Should detect collision on the ground only after it was lifted high up.
               _canDieOnGround,

               // Does the player have enough blocks on the flying path
               _enoughBlocks,

               // Has the player got enough walls around
               _enoughWalls,
               _resuming;

  // Distance the player traveled
  private int _madeDist,

              // Minimum values for map elements,
              // The spawn of them should exceed these values
              // in order to make way for the infinite level
              _minDistBlock,
              _minDistWall,

              _playedDist;
  /// <summary>
  /// Wall baseline read from BackWall at start, so a reset can rewind the wall spawning height.
  /// </summary>
  private float _originalWallMin,
                _madeYDist,

                // This is the death line,
                // If the player passes this, they will die.
                _criticalLow,

                // Auto retry start & current times
                _startTime,
                _currTime,

                // Resume time
                _resumeTime,

                // Time passed since player pushed up
                _pushSoundTime;

  // Inital & origional spawn position.
  // Should not be changed on start.
  private Vector3 InitPos;
  private Quaternion InitRot;

  // Public variables
  // This will be used as the ground, the point where
  // the character will respawn when it's called back
  public Transform Ground;

  // Back, right and left walls of the map
  public Transform BackWall, RightWall, LeftWall;

  // Sound effects
  public AudioClip Push, Point, Death, Reset;

  // While hovering in air
  public bool Hover = true;

  // Seconds to automatically retry
  public float RetryTimeOut = 2f;

  // How many units a wall should exceed former wall,
  // in order to give a three dimensional perspective
  public float WallAdd = 75f;

  // A helper for _originalWallMin
  private float _currentWallMin = 38f;

  // We setup character's status & rotation at the start time
  public void Start()
  {
    // Fixed spawn point; updateReset puts the player back here on every retry.
    InitPos = new Vector3(.028f, 0.62f, 27.19f);

    transform.position = InitPos;
    InitRot = transform.rotation;

    collider.enabled = true;

    // Walls are stacked from the back wall's height, and this value is kept to restore them on
    // reset.
    _originalWallMin = _currentWallMin = BackWall.position.y;

    // Character shouldn't collide into anything in initial stage
    rigidbody.detectCollisions = false;
    // No gravity and no collisions until the first push, so the character floats and spins in
    // place.
    rigidbody.useGravity = false;

    // While sleeping, make sure the character will be spinning
    // at the same time.
    rigidbody.velocity = Vector3.zero;
    rigidbody.angularVelocity = Vector3.zero;
    // randRot returns plus or minus 2.0 to 4.9, giving a slow idle spin around X and Z.
    rigidbody.AddTorque(randRot(), 0, randRot());
  }

  // Main control of play mode
  public void Update()
  {
    // Normal resume button
    updateResume();

    // Indicates that we are now in hover state
    updateHover();

    // If the player is dead, retry after the timeout
    updateAutoRetry();

    // Player still on play area, don't forget to fill up the pipe
    updateBlocks();

    // Walls too, in order to block screen edges
    updateWalls();

    // Check for the action of the player
    updateInput();

    // Distance player made on path
    updateDistance();

    // Smart phones have escape button
    updateBackButton();

    // Resets character's initial position,
    // Called on retry status
    updateReset();

    // Turns the audio source on or off
    updateSound();
  }

  // Sometimes people hate sounds on phone games, and i respect that.
  private void updateSound()
  {
    // Runs every frame, so a sound toggle elsewhere takes effect on the next frame.
    if (GlobalManager.SoundsOn)
      GetComponent<AudioSource>().enabled = true;
    else
      GetComponent<AudioSource>().enabled = false;
  }

  // Return to normal play shortly after the resume tap
  private void updateResume()
  {
    if (GlobalManager.ResumeTap)
    {
      // The resume tap is consumed once here and time starts again 0.3 seconds later, not at once.
      // Real time, as scaled time stands still while paused.
      _resumeTime = Time.realtimeSinceStartup;
      GlobalManager.ResumeTap = false;
      _resuming = true;
    }

    if (_resuming)
    {
      float ts = Time.realtimeSinceStartup - _resumeTime;

      // Until this delay passes, timeScale stays where the pause left it and input keeps being
      // ignored.
      if (ts > 0.3f)
      {
        _resuming = false;
        Time.timeScale = 1;
      }
    }
  }

  // Sometimes the character continues to move a little after the first tap,
  // This helps it to stay on air for a while, until it is pushed.
  private void updateHover()
  {
    if (Hover)
    {
      // Clamps the hovering character at height 1 so it does not sink before the first push.
      if (transform.position.y <= 1)
      {
        transform.position = new Vector3(transform.position.x,
                                         1f,
                                         transform.position.z);

        // Keeps the death line under the hover height so it cannot be crossed while hovering.
        _criticalLow = -10f;
      }
    }
  }

  // If the player crashes into the blocks, Retry automatically.
  private void updateAutoRetry()
  {
    if (GlobalManager.AutoRetry)
    {
      // _startTime is set in autoRetry when the player dies.
      _currTime = Time.time - _startTime;

      if (_currTime >= RetryTimeOut)
      {
        GlobalManager.RegPlay();
        GlobalManager.ResetPlayer = true;
        GlobalManager.GameOver = false;

        // If the highscores screen is open, the round is reset but play stays off.
        if (!GlobalManager.ShowHighscores)
          GlobalManager.CanPlay = true;

        GlobalManager.ReAlignCamera = true;
        GlobalManager.AutoRetry = false;
        // Called right away so the reset happens in the same frame rather than on the next Update.
        updateReset();
      }
    }
  }

  // The more you jump the more point + distance you make
  private void updateDistance()
  {
    // Highest point ever reached; block and wall spawning use it even after a death.
    float height = transform.position.y;

    if (height > _madeYDist)
      _madeYDist = height;

    if (!GlobalManager.GameOver &&
         GlobalManager.CanPlay)
    {
      _madeDist = (int)Vector3.Distance(Ground.position, transform.position);
      // One point per 45 units from the ground, with the fraction dropped each time: 100 units
      // gives 2 points.
      _madeDist /= 45;

      if (!_canDieOnGround)
      {
        // The ground only kills once the player has climbed above 5, so the first push from the
        // spawn is safe.
        if (transform.position.y > 5f)
        {
          _canDieOnGround = true;
        }
      }

      if (transform.position.y > 50f)
      {
        // Light is switched off above height 50 and back on below it.
        GetComponentInChildren<Light>().enabled = false;
      }
      else
      {
        GetComponentInChildren<Light>().enabled = true;
      }

      // The point sound plays once per new whole point, not every frame.
      if (_madeDist > GlobalManager.ScoreCount &&
          _playedDist != _madeDist)
      {
        audio.PlayOneShot(Point, .65f);

        _playedDist = _madeDist;
      }

      GlobalManager.ScoreCount = _madeDist;

      // The death line trails 35 units below the highest point reached and never moves down: at
      // height 100 it sits at 65.
      float deathLine = transform.position.y - 35f;
      if (deathLine > _criticalLow)
        _criticalLow = deathLine;

      if (transform.position.y < _criticalLow)
      {
        makeDeath();
      }
    }
  }

  // Resets the character to initial position - also calls this on first time level start
  private void updateReset()
  {
    if (GlobalManager.ResetPlayer)
    {
      // Collisions and gravity stay off until the next push, like at start.
      rigidbody.detectCollisions = false;
      rigidbody.useGravity = false;
      transform.position = InitPos;
      transform.rotation = InitRot;
      GlobalManager.ResetPlayer = false;

      rigidbody.velocity = Vector3.zero;
      rigidbody.angularVelocity = Vector3.zero;

      GlobalManager.ResetPlayer = false;
      _madeYDist = 0;
      _madeDist = 0;
      _enoughBlocks = false;
      // Rewinds wall spawning; the old walls go away because DestroyAll is set below.
      _currentWallMin = _originalWallMin;
      _enoughWalls = false;
      _canDieOnGround = false;
      Hover = true;
      rigidbody.AddTorque(randRot(), 0, randRot());

      // Clears spawned walls and blocks; spawning waits until a push or the back button clears
      // this flag.
      GlobalManager.DestroyAll = true;

      audio.PlayOneShot(Reset);
    }
  }

  // Player keeps rising up, so the blocks should rise too
  private void updateBlocks()
  {
    if (!_enoughBlocks && !GlobalManager.DestroyAll)
    {
      // The first blocks get a wider gap while the score is still under 2.
      int space = 40;

      if (GlobalManager.ScoreCount < 2)
      {
        space = 50;
      }

      _minDistBlock = (int)transform.position.y + space;

      // Six blocks, each 10 to 79 units above the one before, starting at least space units above
      // the player.
      for (int i = 0; i <= 5; i++)
      {
        // Unity's integer Range leaves out the upper bound.
        int randDist = UnityEngine.Random.Range(_minDistBlock, _minDistBlock + 70);
        _minDistBlock = randDist + 10;

        GameObject block = (GameObject)Instantiate(Resources.Load("Prefabs/Block"));
        block.GetComponent<BlockBehaviour>().Player = transform;
        block.GetComponent<BlockBehaviour>().InitYPos = randDist;
      }

      _enoughBlocks = true;
    }
    else if (_madeYDist > _minDistBlock - 30)
    {
      _enoughBlocks = false;
    }
  }

  // Just like the pipe blocks, the wall should rise too
  private void updateWalls()
  {
    if (!_enoughWalls && !GlobalManager.DestroyAll)
    {
      // Five layers of back, right and left walls, each WallAdd units above the one before.
      for (int i = 0; i <= 4; i++)
      {
        float wallHeight = _currentWallMin + WallAdd;

        GameObject wall = (GameObject)Instantiate(Resources.Load("Prefabs/Wall"));
        Vector3 pos = new Vector3(BackWall.position.x,
                                  wallHeight,
                                  BackWall.position.z);

        wall.GetComponent<Transform>().position = pos;
        wall.GetComponent<WallBehaviour>().Player = transform;

        GameObject wallRight = (GameObject)Instantiate(Resources.Load("Prefabs/Wall"));
        Vector3 posR = new Vector3(RightWall.position.x,
                                  wallHeight,
                                  RightWall.position.z);

        // Each copy takes its base wall's yaw.
        wallRight.GetComponent<Transform>().eulerAngles = new Vector3(0, RightWall.eulerAngles.y, 0);
        wallRight.GetComponent<Transform>().position = posR;
        wallRight.GetComponent<WallBehaviour>().Player = transform;

        GameObject wallLeft = (GameObject)Instantiate(Resources.Load("Prefabs/Wall"));
        Vector3 posL = new Vector3(LeftWall.position.x,
                                  wallHeight,
                                  LeftWall.position.z);

        wallLeft.GetComponent<Transform>().eulerAngles = new Vector3(0, LeftWall.eulerAngles.y, 0);
        wallLeft.GetComponent<Transform>().position = posL;
        wallLeft.GetComponent<WallBehaviour>().Player = transform;

        _currentWallMin += WallAdd;
      }

      _enoughWalls = true;
    }
    else if (_madeYDist > _currentWallMin - 40f)
    {
      _enoughWalls = false;
    }
  }

  // Here we control the tap events (when the player pushes, in short)
  private void updateInput()
  {
    // If we're just showing the ScoreCamera returns to nothing
    if (!GlobalManager.CanPlay ||
         GlobalManager.GameOver ||
         Time.timeScale < 1f)
      return;

    // Held input pushes every frame, so a longer hold gives more lift.
    if (Input.GetButton("Fire1"))
    {
      rigidbody.AddForce(Vector3.up * 150);

      float deltaBetween = Time.time - _pushSoundTime;

      // Stops the push sound from playing more than about once every 0.7 seconds while holding.
      if (deltaBetween > 0.7f)
      {
        audio.PlayOneShot(Push, 1.7f);
        _pushSoundTime = Time.time;
      }

      // The first push starts the physics: gravity and collisions on, sideways X movement frozen.
      if (!rigidbody.detectCollisions)
      {
        Hover = false;
        rigidbody.detectCollisions = true;
        rigidbody.useGravity = true;
        // Replaces all earlier constraints; only X position stays frozen.
        rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
      }

      GlobalManager.DestroyAll = false;
      GlobalManager.ShowPoints = false;
    }
  }

  private void updateBackButton()
  {
    // Back key: pauses or resumes during play, leaves highscores or points to the main menu, else
    // quits.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      GlobalManager.DestroyAll = false;

      if (GlobalManager.CanPlay)
      {
        GlobalManager.ShowPoints = false;
        if (!GlobalManager.Pause)
        {
          Time.timeScale = 0;
          GlobalManager.Pause = true;
        }
        else
        {
          Time.timeScale = 1;
          GlobalManager.Pause = false;
        }
      }
      else if (GlobalManager.ShowHighscores)
      {
        GlobalManager.DrawMainMenu = true;
        GlobalManager.ShowHighscores = false;
      }
      else if (GlobalManager.ShowPoints)
      {
        GlobalManager.ShowPoints = false;
        GlobalManager.DrawMainMenu = true;
      }
      else
      {
        Application.Quit();
      }
    }
  }

  /// <summary>
  /// Starts the retry timer that updateAutoRetry checks.
  /// </summary>
  private void autoRetry()
  {
    GlobalManager.AutoRetry = true;
    _startTime = Time.time;
  }

  // Random rotation speed for crashing
  private float randRot()
  {
    // Range(20, 50) gives 20 to 49, so the result is 2.0 to 4.9.
    float random = UnityEngine.Random.Range(20, 50) / 10f;

    if (UnityEngine.Random.Range(0, 2) == 1)
    {
      return -random;
    }
    return random;
  }

  /// <summary>
  /// Ends the round, once: while game over, a second collision does nothing.
  /// </summary>
  private void makeDeath()
  {
    if (GodMode || GlobalManager.GameOver)
      return;

    GlobalManager.SaveScore(_madeDist);

    GlobalManager.RegScore();
    GlobalManager.GameOver = true;
    GlobalManager.ShowPoints = true;
    GlobalManager.CanPlay = false;
    _criticalLow = -10f;
    rigidbody.AddTorque(UnityEngine.Random.Range(1, 30),
                        UnityEngine.Random.Range(1, 30),
                        UnityEngine.Random.Range(1, 30));

    autoRetry();
    audio.PlayOneShot(Death, 1.2f);

    // int.Parse throws if the file does not hold a whole number.
    if (ElbetixTools.FileOps.CheckEx(DEATHFILE))
    {
      int c = int.Parse(ElbetixTools.FileOps.Read(DEATHFILE));
      c += 1;
      ElbetixTools.FileOps.Save(DEATHFILE, c.ToString());
    }
    else
    ElbetixTools.FileOps.Save(DEATHFILE, "1");
  }

  public void OnCollisionEnter(Collision col)
  {
    if (col.gameObject.tag == "Block")
    {
      makeDeath();
    }

    // Ground contact kills only after the player has climbed past height 5 in this round.
    if (col.gameObject.tag == "Ground" && _canDieOnGround)
    {
      makeDeath();
    }
  }
}
