/*
 * Each frame yaws the object so its forward points away from the main camera, discarding pitch and
 * roll.
 */
using UnityEngine;

public class AlignToCamera : MonoBehaviour {


    void Update()
    {
        transform.LookAt(Camera.main.transform.position);
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y - 180, 0);
    }


	
}
