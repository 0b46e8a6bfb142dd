/*
 * Restarts a round from the game-over screen. A click registers the play, hides the main menu and
 * cancels the automatic retry, then about 0.1 seconds later Update requests a player reset and
 * turns play back on.
 */
using UnityEngine;

public class RetryButton : MonoBehaviour {

  private bool _canGo;
  private float _startTime;
  private float _currTime;

  private void Update()
  {
    if (_canGo)
    {
      _currTime = Time.time - _startTime;
      if (_currTime > 0.1)
      {
        GlobalManager.ResetPlayer = true;
        GlobalManager.GameOver = false;
        GlobalManager.CanPlay = true;
        GlobalManager.ReAlignCamera = true;
        _canGo = false;
      }
    }
  }

  public void OnMouseUp()
  {
    if (!GlobalManager.GameOver)
      return;

    GlobalManager.RegPlay();
    GlobalManager.DrawMainMenu = false;
    GlobalManager.AutoRetry = false;
    _startTime = Time.time;
    _canGo = true;
  }
}
