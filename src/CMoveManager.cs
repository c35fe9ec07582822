/*
 * Moves a target along a ballistic path in FixedUpdate. ParabolaMove stores per-axis speeds and a
 * landing callback, and each physics step subtracts gravity from the vertical speed and translates
 * the target in world space. TargetRot can also spin a second object by a fixed Euler step each
 * physics step while the flight lasts. Flight ends once the target drops below 0.1 in y: it is
 * snapped to 0.15, both flags are cleared and the callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;

[LuaCallCSharp(XLua.GenFlag.No)]
public class CMoveManager : MonoBehaviour
{
    public float m_CurrSpeed;
    public float m_xSpeed;
    public float m_ySpeed;
    public float m_zSpeed;
    public GameObject m_Target;
    public GameObject m_RotTarget;
    Vector3 m_rot = Vector3.zero;
    public bool isMove;
    public bool isRot;
    System.Action m_Callback;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 移动物体
    /// </summary>
    /// <param name="currF"></param>
    /// <param name="xforce"></param>
    /// <param name="yforce"></param>
    /// <param name="zforce"></param>
    /// <param name="target"></param>
    public void ParabolaMove(float currF, float xforce, float yforce, float zforce, GameObject target,System.Action callback)
    {
        m_CurrSpeed = currF;
        m_xSpeed = xforce;
        m_ySpeed = yforce;
        m_zSpeed = zforce;
        m_Target = target;
        m_Callback = callback;
        isMove = true;
    }

    public void TargetRot(float currF, float rotSpeed, GameObject target)
    {
        // The x step comes from currF, and y and z from the negated rotSpeed. The step is applied
        // per physics step without deltaTime, so for example rotSpeed 5 turns 5 degrees about y
        // and z every step, and the rate depends on the fixed timestep.
        m_rot = new Vector3(currF, -rotSpeed, -rotSpeed);
        m_RotTarget = target;
        isRot = true;
    }

    IEnumerator WaitForRot()
    {
        yield return new WaitForSeconds(0.1f);
        isRot = true;
        
    }


    private void FixedUpdate()
    {
        if (m_Target != null)
        {
            if (isMove)
            {
                // In FixedUpdate, deltaTime is the fixed step. With ySpeed 10 and a 0.02 s step,
                // speed drops 0.196 per step, so the peak comes after about 51 steps, roughly 1.02
                // s.
                m_ySpeed -= 9.8f * Time.deltaTime;
                m_Target.transform.Translate(Vector3.right * Time.deltaTime * m_xSpeed,Space.World);
                m_Target.transform.Translate(Vector3.up * Time.deltaTime * m_ySpeed, Space.World);
                m_Target.transform.Translate(Vector3.forward * Time.deltaTime * m_zSpeed, Space.World);
                // Rotation only happens during flight. Calling TargetRot before ParabolaMove sets
                // the flag, but nothing turns until movement starts.
                if (isRot)
                {
                    m_RotTarget.transform.Rotate(m_rot, Space.Self);
                }
                if (m_Target.transform.position.y < 0.1)
                {
                    isMove = false;
                    isRot = false;
                    // Snapped above the 0.1 threshold so the landing check does not fire again.
                    m_Target.transform.position = new Vector3(m_Target.transform.position.x, 0.15f, m_Target.transform.position.z);
                    if (m_Callback != null)
                    {
                        m_Callback();
                    }
                }
            }
        }
    }

 
}
