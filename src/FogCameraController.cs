/*
 * Keeps a fog camera following another camera and sets its orthographic size from that camera each
 * frame, after the inherited position update. Until SetTargetCamera is called, LateUpdate only
 * moves it.
 */
using UnityEngine;

/// <summary>
/// フォグを表示するカメラの視界を制御するクラス
/// </summary>
public class FogCameraController : SightController
{
    private Camera m_selfCamera;
    private Camera m_targetCamera;

    protected override void LateUpdate()
    {
        base.LateUpdate();

        UpdateOrthographicSize();
    }

    private void UpdateOrthographicSize()
    {
        if (m_selfCamera == null)
        {
            return;
        }

        if (m_targetCamera == null)
        {
            return;
        }

        float targetSize = m_targetCamera.orthographicSize;

        // In landscape the size is multiplied by the aspect ratio so the vertical half-height
        // matches the target's horizontal half-width; size 5 at 1920x1080 becomes about 8.89.
        if (m_targetCamera.pixelHeight < m_targetCamera.pixelWidth)
        {
            targetSize = targetSize * m_targetCamera.pixelWidth / m_targetCamera.pixelHeight;
        }

        m_selfCamera.orthographicSize = targetSize;
    }

    public void SetTargetCamera(Camera a_camera)
    {
        if (m_selfCamera == null)
        {
            Utility.ComponentNullCheck<Camera>(gameObject, out m_selfCamera);
        }

        m_targetCamera = a_camera;
    }

    public void SetOrthographicSize(float a_size)
    {
        if (m_selfCamera == null)
        {
            Utility.ComponentNullCheck<Camera>(gameObject, out m_selfCamera);
        }

        m_selfCamera.orthographicSize = a_size;
    }
}
