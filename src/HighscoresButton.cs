using UnityEngine;

/// <summary>
/// Opens the highscores screen from the main menu.
/// </summary>
public class HighscoresButton : MonoBehaviour
{
  public void OnMouseUp()
  {
    GlobalManager.DrawMainMenu = false;
    GlobalManager.ShowHighscores = true;
  }
}
