/*
 * Destroys this wall once the player climbs 100 units above it or DestroyAll is set, unless
 * CanDestroy is off.
 */
using UnityEngine;

public class WallBehaviour : MonoBehaviour
{
  public Transform Player;
  public bool CanDestroy = true;

	private void Update()
	{
    if (!CanDestroy)
      return;

		if (Player.position.y > transform.position.y + 100 || GlobalManager.DestroyAll)
		{
			Destroy(gameObject);
		}
	}
}
