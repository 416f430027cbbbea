/*
 * Keeps a shadow under a target each frame by copying the target's position and pinning local
 * height to offsetY. As the target rises from scaleBaseY toward scaleMaxY, the shadow shrinks,
 * unless a fixed vecOriginScale is set. Without a target, it rests at offsetY with originScale.
 */
using UnityEngine;


public class ShadowController : MonoBehaviour
{
    public Vector3 vecOriginScale = Vector3.zero;
    float m_scaleMaxY = 2.5f;
    float m_scaleBaseY = 0.5f;


    public Transform target { get; set; }

    public float originScale { get; set; }
    public float offsetY { get; set; }

    // 关卡中使用，y的最大值
    public float scaleMaxY
    {
        get { return m_scaleMaxY; }
        set { m_scaleMaxY = value; }
    }
    // 关卡中使用，最小为1时的Y的值，即玩家离地面的初始高度
    public float scaleBaseY
    {
        get { return m_scaleBaseY; }
        set { m_scaleBaseY = value; }
    }
    void Update()
    {
        if(target != null)
        {
            transform.position = target.position;


            Vector3 tempPos = transform.localPosition;
            // A zero vector means no fixed scale, so height-based scaling applies.
            if(vecOriginScale == Vector3.zero)
            {
                // Equal bounds would divide by zero, so originScale is used unscaled.
                if (Utility.IsFloatEqual(m_scaleMaxY - m_scaleBaseY, 0.0f, 0.0001f))
                {
                    transform.localScale = Vector3.one * originScale;
                }
                else
                {
                    // With max 2.5, base 0.5 and local y 1.5, the scale is (2.5-1.5)/2 = 0.5; at y
                    // 0.5 it is 1.
                    float scale = (scaleMaxY - tempPos.y) / (m_scaleMaxY - m_scaleBaseY);
                    // At or above scaleMaxY, the shadow shrinks to nothing.
                    transform.localScale = scale > 0.0f ? Vector3.one * originScale * scale : Vector3.zero;
                }
            }
            else
            {
                transform.localScale = vecOriginScale;
            }
            

            
            tempPos.y = offsetY;
            transform.localPosition = tempPos;
        }
        else
        {
            transform.localPosition = Vector3.up * offsetY;
            transform.localScale = Vector3.one * originScale;
        }
    }
}
