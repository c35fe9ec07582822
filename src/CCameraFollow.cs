/*
 * Tilts the camera around the target about the world x axis as the football rises and falls,
 * judging direction from the ball's height change since the previous frame. It runs in LateUpdate
 * only while isRun is set and a ball is assigned. SetOffset restores the local pose recorded in
 * Start.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp(XLua.GenFlag.No)]
public class CCameraFollow : MonoBehaviour
{
    Vector3 m_v3Offset = Vector3.zero;
    public Transform m_Football;
    public GameObject m_Target;
    Vector3 m_InitCameraRot = Vector3.zero;
    Vector3 m_InitCameraPos = Vector3.zero;
    float m_FootballHeight;
    public Transform m_FCamera;
    public float m_RotSpeed = 5;
    bool isUp = true;
    public bool isRun;

    // Start is called before the first frame update
    void Start()
    {
        m_InitCameraRot = transform.localRotation.eulerAngles;
        m_InitCameraPos = transform.localPosition;
    }


    public void SetOffset()
    {
        if (m_Football)
        {
            transform.localRotation = Quaternion.Euler(m_InitCameraRot);
            transform.localPosition = m_InitCameraPos;
        }
    }

    void LateUpdate()
    {
        
        if (m_Football && isRun)
        {
            // A ball falling below 300 marks the motion as downward, and one rising above 200
            // marks it as upward. Between 200 and 300 either change can happen.
            if (m_Football.position.y < 300 && m_FootballHeight - m_Football.position.y > 0.01 && isRun)
            {
                isUp = false;
            }
            if (m_Football.position.y > 200 && m_Football.position.y - m_FootballHeight > 0.01 && isRun)
            {
                isUp = true;
            }

            // Tilts up only while the pitch is under 60 degrees and the previous height was above
            // 60. Unity reports eulerAngles.x in 0 to 360, so a slight negative pitch reads close
            // to 360.
            if (transform.localRotation.eulerAngles.x < 60 && isUp && m_FootballHeight > 60)
            {
                transform.RotateAround(m_Target.transform.position, Vector3.right, m_RotSpeed * Time.deltaTime);
            }
            if (transform.localRotation.eulerAngles.x < 90)
            {
                
                
                if (transform.localRotation.eulerAngles.x > 15 && isRun && !isUp)
                {
                    transform.RotateAround(m_Target.transform.position, Vector3.right, -m_RotSpeed * Time.deltaTime);
                }
            }
            

            // Saved after the checks so the next frame compares against this frame's height.
            m_FootballHeight = m_Football.position.y;
        }


    }
}
