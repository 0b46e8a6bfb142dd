using UnityEngine;

/// <summary>
/// Resumes from the pause menu; PlayerControl.updateResume starts time again 0.3 seconds after the
/// click.
/// </summary>
public class ResumeButton : MonoBehaviour
{
  public void OnMouseUp()
  {
    if (!GlobalManager.Pause)
      return;

    GlobalManager.Pause = false;
    GlobalManager.ResumeTap = true;
  }
}
