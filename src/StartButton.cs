/*
 * Begins play from the main menu. A click hides the menu and registers a play, and 0.2 seconds
 * later play is enabled and this button's collider is switched off, so it can't be clicked again.
 */
using ElbetixTools;
using UnityEngine;


public class StartButton : MonoBehaviour
{
	private bool _canGo;
	private float _startTime;
	private float _currTime;

	public void Update()
	{
		if (_canGo)
		{
			_currTime = Time.time - _startTime;
			if (_currTime > 0.2)
			{
				GlobalManager.CanPlay = true;
				GlobalManager.DestroyAll = false;
				_canGo = false;
				collider.enabled = false;
			}
		}
	}

	public void OnMouseUp()
	{
		GlobalManager.DrawMainMenu = false;
		_startTime = Time.time;
		_canGo = true;
		GlobalManager.RegPlay();
	}
}
