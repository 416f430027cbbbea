/*
 * Each frame, copies the alpha of one widget onto every widget in a list, so the listed widgets
 * fade along with the target.
 */
using UnityEngine;

/// <summary>
/// アルファ値を指定したコンポーネントにコピーするクラス
/// </summary>
public class UIAlphaTracer : MonoBehaviour
{
    /// <summary>
    /// コピーの対象にするウィジェット
    /// </summary>
    [SerializeField]
    private UIWidget m_traceTarget = null;
    
    /// <summary>
    /// アルファ値を更新するウィジェット
    /// </summary>
    [SerializeField]
    private UIWidget[] m_copyToPats = null;

    private void Update()
    {
        if (m_traceTarget != null && m_copyToPats != null)
        {
            for (int i = 0; i < m_copyToPats.Length; ++i)
            {
                if (m_copyToPats[i] != null)
                {
                    // Null entries are skipped; when the target or the array is null, no copying
                    // happens at all.
                    m_copyToPats[i].alpha = m_traceTarget.alpha;
                }
            }
        }
    }
}
