/*
 * Orbits the object about the world origin with a rocking pitch; after that, LateUpdate moves the
 * camera rig onto it and grounds the smog.
 */
using UnityEngine;

public class AutoController : MonoBehaviour
{
    #region Переменные

    public float speed = 1;
    public Transform camRig;
    public Transform smog;
    Transform tr;
    RaycastHit hit;

    #endregion
    #region Системные методы

    private void Awake()
    {
        tr = transform;
    }
    void Update()
    {
        tr.RotateAround(Vector3.zero, Vector3.up, speed * Time.deltaTime);
        // Pitch swings between 15 and -15 degrees over a 20-second period: at t=0 it is 15, at
        // t=10 it is -15.
        tr.rotation = Quaternion.Euler(new Vector3((10 - Mathf.PingPong(Time.time, 20)) * 1.5f, tr.eulerAngles.y, 0));
    }
    void LateUpdate()
    {
        camRig.position = tr.position;
        if (Physics.Raycast(new Vector3(smog.position.x, smog.position.y + 2, smog.position.z), -tr.up, out hit, 100))
        {
            smog.position = new Vector3(smog.position.x, hit.point.y, smog.position.z);
        }
    }

    #endregion
}
