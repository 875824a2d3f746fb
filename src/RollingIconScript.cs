/*
 * Lowers the Z angle by 10 degrees each fixed update, so spin speed follows the fixed timestep.
 */
using UnityEngine;

public class RollingIconScript : MonoBehaviour
{

	void Start ()
    {
	}
	
	void Update ()
    {
	
	}

    void FixedUpdate()
    {
        Vector3 eularAngles = transform.localEulerAngles;
        eularAngles.z -= 10f;
        transform.localEulerAngles = eularAngles;
    }
}
