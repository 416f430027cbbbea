/*
 * Follows a camera through the inherited position update and scales the fog uniformly to that
 * camera's full view height, widened by the aspect ratio in landscape; size 5 at 1920x1080 gives
 * about 17.78.
 */
using UnityEngine;

/// <summary>
/// フォグの挙動を制御するクラス
/// </summary>
public class FogController : SightController
{
    private Camera m_camera;

    protected override void LateUpdate ()
    {
        base.LateUpdate();

        UpdateScale();
    }

    private void UpdateScale()
    {
        if (m_camera == null)
        {
            return;
        }

        float targetSize = m_camera.orthographicSize * 2;

        if (m_camera.pixelHeight < m_camera.pixelWidth)
        {
            targetSize = targetSize * m_camera.pixelWidth / m_camera.pixelHeight;
        }

        transform.localScale = Vector3.one * targetSize;
    }

    public void SetCamera(Camera a_camera)
    {
        m_camera = a_camera;
    }
}
