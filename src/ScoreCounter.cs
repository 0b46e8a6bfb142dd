/*
 * Shows the global score with a p suffix, refreshed every frame.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour
{
  void Start ()
  {
    GetComponent<TextMesh>().text = string.Empty;
  }

  void Update ()
  {
    GetComponent<TextMesh>().text = GlobalManager.ScoreCount + "p";
  }
}
