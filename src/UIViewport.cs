/*
 * Every LateUpdate, including in edit mode, fits this camera's viewport and orthographic size to
 * the screen area marked by two world-space transforms as seen through sourceCamera. Start caches
 * the camera and falls back to Camera.main.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }
	
	void LateUpdate ()
	{
        if (topLeft != null && bottomRight != null)
        {
            if (topLeft.gameObject.activeInHierarchy)
            {
                Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
                Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

                // Screen points are normalized to 0..1. On a 1000-pixel-wide screen, x values of
                // 100 and 600 give rect x 0.1 and width 0.5. Height is top minus bottom, so it is
                // positive while topLeft sits above bottomRight.
                Rect rect = new Rect(p0.x / Screen.width, p1.y / Screen.height, (p1.x - p0.x) / Screen.width, (p0.y - p1.y) / Screen.height);

                // Calculate the camera's height based on the coordinates
                float adjustedSize = fullSize * rect.height;

                // Assign the properties

                if (rect != mCam.rect)
                {
                    mCam.rect = rect;
                }

                if (mCam.orthographicSize != adjustedSize)
                {
                    mCam.orthographicSize = adjustedSize;
                }

                mCam.enabled = true;
            }
            else
            {
                // The camera stays off while topLeft is inactive in the hierarchy and turns back
                // on once it is active.
                mCam.enabled = false;
            }
        }
	}
}
