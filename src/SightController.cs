using UnityEngine;

/// <summary>
/// 視界を制御するクラス
/// </summary>
public class SightController : MonoBehaviour {
    /// <summary>
    /// 追尾するターゲット
    /// </summary>
    private Transform m_target;
    /// <summary>
    /// 距離
    /// </summary>
    private Vector3 m_relativePosition = Vector3.zero;

    virtual protected void LateUpdate()
    {
        UpdatePosition();
    }

    /// <summary>
    /// 位置更新
    /// </summary>
    private void UpdatePosition()
    {
        // The position is reset to the relative offset every frame before the target is added, so
        // offsets never accumulate.
        transform.localPosition = m_relativePosition;

        TargetPosition();
    }

    /// <summary>
    /// ターゲットに追尾
    /// </summary>
    private void TargetPosition()
    {
        if (m_target == null)
        {
            return;
        }

        Vector3 targetPosition = m_target.position;
        // yは0
        targetPosition.y = 0;

        transform.position += targetPosition;
    }

    /// <summary>
    /// ターゲットを設定
    /// </summary>
    /// <param name="a_relativePosition"></param>
    /// <param name="a_target"></param>
    public void SetTarget(Vector3 a_relativePosition, Transform a_target)
    {
        m_relativePosition = a_relativePosition;
        m_target = a_target;

        // The position is applied immediately so the object is placed before its first LateUpdate.
        UpdatePosition();
    }


}
