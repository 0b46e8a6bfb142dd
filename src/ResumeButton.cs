using UnityEngine;

/// <summary>
/// Resumes from the pause menu; PlayerControl.updateResume brings time to full speed 0.3 seconds
/// after the click.
/// </summary>
public class ResumeButton : MonoBehaviour
{
  public void OnMouseUp()
  {
    if (!GlobalManager.Pause)
      return;

    GlobalManager.Pause = false;
    GlobalManager.ResumeTap = true;
    // Time has to run for the resume delay to pass
    Time.timeScale = 0.5f;
  }
}
