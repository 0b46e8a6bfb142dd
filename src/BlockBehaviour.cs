using UnityEngine;

/// <summary>
/// A block at InitYPos that slides from side to side across the player's path. Like a wall, it is
/// removed once the player is 100 units above it, or when DestroyAll is set.
/// </summary>
public class BlockBehaviour : MonoBehaviour
{
  public Transform Player;
  public float InitYPos;

  // How far to each side of the path the block slides, and how fast
  public float Slide = 12f;
  public float Speed = 2f;

  private void Update()
  {
    transform.position = new Vector3(Player.position.x + Slide * Mathf.Sin(Time.time * Speed),
                                     InitYPos,
                                     Player.position.z);

    if (Player.position.y > InitYPos + 100 || GlobalManager.DestroyAll)
    {
      Destroy(gameObject);
    }
  }
}
