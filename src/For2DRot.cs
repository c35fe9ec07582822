/*
 * Each frame sets pitch from -11.4 degrees at t=0 to 11.4 at t=12 and back, keeping yaw.
 */
using UnityEngine;

public class For2DRot : MonoBehaviour
{
    #region Переменные

    Transform tr;

    #endregion
    #region Системные методы

    private void Awake()
    {
        tr = transform;
    }
    void Update()
    {
        tr.rotation = Quaternion.Euler(new Vector3((6 - Mathf.PingPong(Time.time, 12)) * -1.9f, tr.eulerAngles.y, 0));
    }

    #endregion
}
