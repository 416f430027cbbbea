/*
 * Player heart counter that registers itself with the current scene on Start.
 */
using UnityEngine;

public class PlayerHeartManager : HeartManager
{
    void Start()
    {
        Toolbox.Get<SceneManager>().CurrentScene.Set(this);
    }
}
