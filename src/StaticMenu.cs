/*
 * Shows or hides this menu object, renderer and collider together, according to how its flags
 * match the current global game state. Each enabled flag is checked every frame in order, and each
 * check sets both states, so when several flags are set the last one checked decides the
 * visibility.
 */
using UnityEngine;

public class StaticMenu : MonoBehaviour
{
	public bool ShowWhenPlaying;
	public bool ShowWhenRepairMode;
	public bool ShowWhenPause;
	public bool ShowWhenNotPlaying = true;
	public bool ShowWhenGameOver;
	public bool ShowUntilReplay;

	private bool _colliderAttached = true;

	/// <summary>
	/// Only a MeshCollider counts as attached; without one the collider is never toggled.
	/// </summary>
	public void Start()
	{
		if (GetComponent<MeshCollider>())
			_colliderAttached = true;
		else
			_colliderAttached = false;
	}

	public void Update()
	{
		if (ShowWhenNotPlaying)
		{
			if (!GlobalManager.DrawMainMenu)
			{
				renderer.enabled = false;
				if (_colliderAttached)
					collider.enabled = false;

      }
			else
			{
				renderer.enabled = true;
				if (_colliderAttached)
					collider.enabled = true;
			}
		}

		if (ShowWhenPlaying)
		{
			if (GlobalManager.CanPlay)
			{
				renderer.enabled = true;
				if (_colliderAttached)
					collider.enabled = true;
			}
			else
			{
				renderer.enabled = false;
				if (_colliderAttached)
					collider.enabled = false;
			}
		}

		if (ShowWhenPause)
		{
			if (GlobalManager.Pause)
			{
				renderer.enabled = true;
				if (_colliderAttached)
					collider.enabled = true;
			}
			else
			{
				renderer.enabled = false;
				if (_colliderAttached)
					collider.enabled = false;
			}
		}

		if (ShowWhenGameOver)
		{
			if (GlobalManager.GameOver)
			{
				renderer.enabled = true;
				if (_colliderAttached)
					collider.enabled = true;
			}
			else
			{
				renderer.enabled = false;
				if (_colliderAttached)
					collider.enabled = false;
			}
		}

		// ShowPoints is set on a death and cleared by a push, escape or menu change, so this item
		// stays up until then.
		if (ShowUntilReplay)
		{
			if (GlobalManager.ShowPoints)
			{
				renderer.enabled = true;
				if (_colliderAttached)
					collider.enabled = true;
			}
			else
			{
				renderer.enabled = false;
				if (_colliderAttached)
					collider.enabled = false;
			}
		}
	}
}
