/*
 * Provides debug views of the stage's grid map. Start waits frame by frame until the current scene
 * has a StageManager, then takes its grid map and converter. When tile drawing is on, Start also
 * builds a checkerboard of plane tiles under a Tiles object in the scene. When debug drawing is
 * on, OnGUI outlines each cell with Debug.DrawLine, which shows in the Scene view.
 */
using System;
using System.Collections;
using UnityEngine;

public class GridDrawer : MonoBehaviour
{
    private BaseGridMap gridMap;
    private GridConverter gridConverter;
    private bool isEnableDebugDraw = false;
    private bool isEnableAlphaTile = false;
    private bool isEnableTileDraw = false;

    private GameObject mapTile;

    private IEnumerator Start()
    {
        // Yields one frame per loop until the StageManager exists, so gridMap stays null until
        // then, which OnGUI checks for.
        while (Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>() == null)
        {
            yield return 0;
        }

        gridMap = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridMap();
        gridConverter = Toolbox.Get<SceneManager>().CurrentScene.Get<StageManager>().GetGridConverter();

        if (isEnableTileDraw)
        {
            mapTile = new GameObject("Tiles");
            mapTile.transform.parent = Toolbox.Get<SceneManager>().CurrentSceneObject.transform;

            // Unity's built-in plane is 10 units wide, so a scale of 0.1 makes each tile one unit
            // square.
            float scale = 0.1f;

            // Y軸
            for (int y = 0; y < gridMap.GetHeight(); ++y)
            {
                // X軸
                for (int x = 0; x < gridMap.GetWidth(); ++x)
                {
                    GameObject tile = GameObject.CreatePrimitive(PrimitiveType.Plane);
                    Renderer renderer = tile.transform.GetComponent<Renderer>();
                    if (tile.GetComponent<MeshCollider>() != null)
                    {
                        // Removing the collider keeps the tiles out of physics and raycasts.
                        UnityEngine.Object.Destroy(tile.GetComponent<MeshCollider>());
                    }
                    tile.transform.localScale = new Vector3(scale, scale, scale);
                    tile.transform.GetComponent<Renderer>().material.shader = Shader.Find("Transparent/Diffuse");
                    Color col1;
                    Color col2;
                    if (isEnableAlphaTile)
                    {
                        col1 = new Color(0, 0, 0, 0.1f);
                        col2 = new Color(1, 1, 1, 0.1f);
                    }
                    else
                    {
                        col1 = Color.black;
                        col2 = Color.white;
                    }
                    // Colors alternate like a checkerboard: col1 when x and y are both even or
                    // both odd, col2 otherwise. For example, (0,0) gets col1 and (1,0) gets col2.
                    if ((y + 1) % 2 == 0)
                    {
                        if ((x + 1) % 2 == 0)
                        {
                            renderer.material.color = col1;
                        }
                        else
                        {
                            renderer.material.color = col2;
                        }
                    }
                    else
                    {
                        if ((x + 1) % 2 == 0)
                        {
                            renderer.material.color = col2;
                        }
                        else
                        {
                            renderer.material.color = col1;
                        }
                    }

                    Vector3 pos = gridConverter.ConvertPosition((int)x, (int)y);
                    // Raised slightly above y = 0 so the tiles sit just over the ground.
                    pos.y = 0.1f;
                    tile.transform.position = pos;
                    tile.transform.parent = mapTile.transform;
                }
            }
        }
    }

    void OnGUI()
    {
        if (isEnableDebugDraw)
        {
            if (gridMap == null)
            {
                return;
            }

            // Y軸
            for (int y = 0; y < gridMap.GetHeight(); ++y)
            {
                // X軸
                for (int x = 0; x < gridMap.GetWidth(); ++x)
                {
                    // Cell (x, y) is the unit square from x to x+1 along X and from -y to -(y+1)
                    // along Z, so rows grow toward negative Z. For example, (2,3) spans X 2 to 3
                    // and Z -3 to -4.
                    Vector3 lt = new Vector3(x * 1, 0, -(y * 1));
                    Vector3 rt = new Vector3((x + 1) * 1, 0, -(y * 1));
                    Vector3 lb = new Vector3(x * 1, 0, (-(y + 1) * 1));
                    Vector3 rb = new Vector3((x + 1) * 1, 0, (-(y + 1) * 1));

                    Vector3 drawV1 = new Vector3(x * 1, 0, -(y * 1));
                    Vector3 drawV2 = new Vector3(x * 1, 0, (-(y + 1) * 1));

                    Vector3 drawV3 = new Vector3((x + 1) * 1, 0, -(y * 1));
                    Vector3 drawV4 = new Vector3((x + 1) * 1, 0, (-(y + 1) * 1));

                    // The top and bottom edges come first; drawV1 to drawV4 then give the left and
                    // right edges, reusing the same corners.
                    Debug.DrawLine(lb, rb);
                    Debug.DrawLine(lt, rt);

                    Debug.DrawLine(drawV1, drawV2);
                    Debug.DrawLine(drawV3, drawV4);
                }
            }
        }
    }
}
