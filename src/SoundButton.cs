/*
 * Toggles sound on the highscores screen, with the sound file's presence as the off flag. A click
 * deletes the file to turn sound on or saves it empty to turn sound off, and the icon follows the
 * file.
 */
using UnityEngine;

public class SoundButton : MonoBehaviour
{
  public const string SOUNDFILE = "sound";

  public Texture On, Off;

  void Update()
  {
    if (GlobalManager.ShowHighscores)
    {
      if (ElbetixTools.FileOps.CheckEx(SOUNDFILE))
        renderer.materials[0].mainTexture = Off;
      else
        renderer.materials[0].mainTexture = On;
    }
  }

  public void OnMouseUp()
  {
    if (!GlobalManager.ShowHighscores)
      return;

    if (ElbetixTools.FileOps.CheckEx(SOUNDFILE))
    {
      ElbetixTools.FileOps.Delete(SOUNDFILE);
      GlobalManager.SoundsOn = true;
    }
    else
    {
      ElbetixTools.FileOps.Save(SOUNDFILE, string.Empty);
      GlobalManager.SoundsOn = false;
    }
  }
}
