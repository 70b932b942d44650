/*
 * Renders the camera into a downsampled, screen-sized texture only for a short window after each
 * TakeSnapshot call. Awake sizes the texture, so 1920x1080 with downsampling 2 gives 960x540, and
 * disables the camera; Update counts time and disables it once exposureTime is reached.
 */
using UnityEngine;

namespace Zaltanix.Core.Utils
{
[RequireComponent(typeof(Camera))]
public class SnapshotCamera : MonoBehaviour 
{
	[Range(1, 5)]
	public int resolutionDownsampling;
	public float exposureTime;
	public RenderTexture		targetTexture;
	
	private Camera				_camera; 
	private float				_elapsedTime;
	private bool				_isOpen;
	private bool				_isInitialized;
	
	/// <summary>
	/// Needs Awake to have run first, since _camera is assigned only there; calling again
	/// mid-exposure restarts the timer.
	/// </summary>
	public void TakeSnapshot()
	{
		_camera.enabled = true;
		_elapsedTime = 0;
		_isOpen = true;
	}
	
	private void Awake()
	{
		if (!_isInitialized) 
		{
			targetTexture.width = Mathf.RoundToInt((float)Screen.width / resolutionDownsampling);
			targetTexture.height = Mathf.RoundToInt((float)Screen.height / resolutionDownsampling);
			_camera = GetComponent<Camera>();
			_camera.enabled = false;
			_camera.targetTexture = targetTexture;
			_isInitialized = true;
		}
	}
	
	private void Update()
	{
		if (_isOpen)
		{
			if (_elapsedTime >= exposureTime)
			{
				_camera.enabled = false;
				_isOpen = false;
			}
			else
			{
				_elapsedTime += Time.deltaTime;
			}
		}
	}
}
}
