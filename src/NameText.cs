using UnityEngine;

/// <summary>
/// Shows the player's name; while the highscores screen is open, typed characters go into it and
/// backspace removes the last one.
/// </summary>
public class NameText : MonoBehaviour
{
  void Update()
  {
    if (GlobalManager.ShowHighscores)
    {
      foreach (char c in Input.inputString)
      {
        if (c != '\b')
          GlobalManager.PlayerName += c;
        else if (GlobalManager.PlayerName.Length > 0)
          GlobalManager.PlayerName = GlobalManager.PlayerName.Remove(GlobalManager.PlayerName.Length - 1);
      }
    }

    GetComponent<TextMesh>().text = GlobalManager.PlayerName;
  }
}
