using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game camera and the points it stands at as the city grows, one for each Camera number of the
/// CityLv table (numbers from 1, item 0 for number 1): SetTarget picks the point, SetCameraPos puts the
/// camera there at once and MoveCameraPos eases it there over m_MoveTime.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Camera m_Camera;
    public List<Transform> m_CameraPoints = new List<Transform>();
    public float m_MoveTime = 1.0f;

    private int m_TargetNumber;

    void Awake()
    {
        SingletonMonoBehaviour<GameManager>.Instance.CameraController = this;
    }

    public bool SetTarget(int cameraNumber)
    {
        if (m_TargetNumber == cameraNumber)
        {
            return false;
        }

        m_TargetNumber = cameraNumber;
        return true;
    }

    public void SetCameraPos()
    {
        Transform point = GetTargetPoint();
        if (point == null || m_Camera == null)
        {
            return;
        }

        m_Camera.transform.position = point.position;
    }

    public void MoveCameraPos()
    {
        Transform point = GetTargetPoint();
        if (point == null || m_Camera == null)
        {
            return;
        }

        Hashtable hash = new Hashtable();
        hash.Add("position", point.position);
        hash.Add("time", m_MoveTime);
        hash.Add("easetype", iTween.EaseType.easeInOutSine);

        iTween.MoveTo(m_Camera.gameObject, hash);
    }

    private Transform GetTargetPoint()
    {
        if (m_CameraPoints == null || m_CameraPoints.Count == 0)
        {
            return null;
        }

        return m_CameraPoints[Mathf.Clamp(m_TargetNumber - 1, 0, m_CameraPoints.Count - 1)];
    }
}
