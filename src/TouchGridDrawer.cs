/*
 * Keeps one hidden ring-shaped LineRenderer, and on each StartShowCircle call moves the ring to
 * the given position and shows it for half a second. Start builds the ring once. Each call
 * restarts the display, so a new call cuts short the previous call's timer.
 */
using System.Collections;
using UnityEngine;

public class TouchGridDrawer : MonoBehaviour
{
    #region guide

    /// <summary>
    /// タッチした位置に円を描くコンポーネントをアタッチし、タッチした時に描画する
    /// </summary>
    private GameObject circle;
    private LineRenderer lineRenderer;
    // 描画する点の数
    private int vertexCount = 20;
    // 円の半径
    private float radius = 1.0f;
    private IEnumerator showCircleCoroutine;
    private void Start()
    {
        circle = new GameObject("circle");
        lineRenderer = circle.AddComponent<LineRenderer>();
        lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
        lineRenderer.SetColors(Color.cyan, Color.cyan);
        lineRenderer.SetWidth(1.0F, 1.0F);
        // The extra point repeats the first one, because angle 2π equals 0, and this closes the
        // loop: 20 segments of radius 1.
        lineRenderer.SetVertexCount(vertexCount + 1);
        // Points are local so the ring follows the object's position; it lies on the ground (XZ) plane.
        lineRenderer.useWorldSpace = false;
        for (int i = 0; i <= vertexCount; i++)
        {
            float angle = 2f * Mathf.PI * i / vertexCount;
            lineRenderer.SetPosition(i, new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius));
        }
        circle.SetActive(false);
    }

    /// <summary>
    /// 引数で受け取った位置に円を出現させます
    /// </summary>
    /// <param name="position">位置</param>
    public void StartShowCircle(Vector3 position)
    {
        // Stopping the running coroutine keeps it from hiding the circle early after the restart.
        if (circle.activeSelf && showCircleCoroutine != null)
        {
            StopCoroutine(showCircleCoroutine);
        }
        showCircleCoroutine = ShowCircle(position);
        StartCoroutine(showCircleCoroutine);
    }

    private IEnumerator ShowCircle(Vector3 position)
    {
        circle.transform.position = position;
        circle.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        circle.SetActive(false);
    }

    private void Update()
    {
    }

    #endregion
}
