/*
 * Moves the object on the horizontal and vertical input axes, 0.2 units per full axis each frame,
 * only when locally owned.
 */
using UnityEngine;

public class CubeController : MonoBehaviour {

    PhotonView photonView;

    void Start()
    {
        photonView = PhotonView.Get(this);
    }
    void Update()
    {
        if (photonView.isMine)
        {
            float h = Input.GetAxis("Horizontal");
            float v = Input.GetAxis("Vertical");

            transform.Translate(h * 0.2f , 0, v *0.2f);
        }
    }
}
