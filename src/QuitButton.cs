/*
 * Quits the application when the object it sits on is clicked.
 */
using ElbetixTools;
using UnityEngine;

public class QuitButton : MonoBehaviour
{
  public void OnMouseUp()
  {
    Application.Quit();
  }
}
