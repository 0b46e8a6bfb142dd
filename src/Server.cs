/*
 * Hides this object's renderer while the player is above HideDistance, and shows it again below.
 */
using UnityEngine;
using ElbetixTools;

public class Server : MonoBehaviour
{
  public Transform Player;
  public float HideDistance = 130f;

  void Start ()
  {

  }

  void Update ()
  {
    if (Player.position.y > HideDistance)
    {
      renderer.enabled = false;
    }
    else
    {
      renderer.enabled = true;
    }
  }
}
