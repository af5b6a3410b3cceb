/*
 * Moves one vehicle horizontally across the screen and settles its tax when it reaches its end
 * point. StartRace snapshots the current position and enables movement, and Update then advances
 * that cached position along x each frame. On touching the end point trigger, the vehicle leaves
 * the VehicleManager list it belongs to and has its slot reset. It then adds its boosted tax to
 * the game controller, frees its fixed lane if it has one, and returns to the "Vehicles" spawn
 * pool.
 */
using UnityEngine;

public class VehicleController : MonoBehaviour
{

    public VehicleManager m_VehicleManager;
    public int m_Index;
    public float m_MoveSpeed = 3;
    public VehicleType m_VehicleType;
    public Transform m_EndPoint;
    public bool m_IsRace;
    public bool m_IsReverse;

    public long m_TapCoin = 5;
    public long m_TaxCoin;

    public bool m_FixLane;
    public int m_FixLaneNum;

    public Transform m_Tr;
    Vector3 m_TrPosition;

    Camera m_MainCamera;
    Vector3 m_ViewPoint;

    public BoxCollider m_Collider;

    public bool m_ArdorVehicle;
    public string m_ArdorKey = string.Empty;

    void Awake()
    {
        m_Collider = GetComponent<BoxCollider>();
        m_Tr = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_IsRace == true )
        {
            if (m_IsReverse == false)
            {
                // Moves left by default and right when reversed; at speed 3 and a 0.02 s frame, x
                // changes by 0.06.
                m_TrPosition.x -= m_MoveSpeed * Time.deltaTime;
            }
            else
            {
                m_TrPosition.x += m_MoveSpeed * Time.deltaTime;
            }

            // Writes the cached position back each frame, so any other change to this transform's
            // position during a race is overwritten.
            m_Tr.position = m_TrPosition;
        }
    }

    public int GetTapGold()
    {
        return 0;
    }

    public void StartRace( bool isReverse = false )
    {
        if (m_MainCamera == null)
        {
            m_MainCamera = SingletonMonoBehaviour<GameManager>.Instance.CameraController.m_Camera;
        }

        m_IsReverse = isReverse;

        if (m_Tr == null)
        {
            m_Tr = transform;
        }

        // The race continues from wherever the vehicle stands when StartRace is called.
        m_TrPosition = m_Tr.position;

        m_IsRace = true;
    }

    void OnTriggerEnter(Collider col)
    {
        if( m_IsRace == true )
        {
            if (col.transform == m_EndPoint)
            {
                // The flag is cleared first, so a second trigger contact before despawn does not
                // pay or reset twice.
                m_IsRace = false;
                // Ardor vehicles are tracked by key in a separate list; ordinary ones are tracked
                // by index.
                if (m_ArdorVehicle == false)
                {
                    m_VehicleManager.m_VehicleList.Remove(this);
                    m_VehicleManager.ResetVehicle(m_Index);
                }
                else
                {
                    m_VehicleManager.m_ArdorVehicleList.Remove(this);
                    m_VehicleManager.ResetArdorVehicle(m_ArdorKey); 
                }

                // The tax boost is computed from the base and added to it, then the festival boost
                // is applied to that sum; e.g. base 10 with a boost of 5 gives 15 before the
                // festival step.
                long tax = (m_TaxCoin + SingletonMonoBehaviour<GameManager>.Instance.GetTaxBoost(m_TaxCoin));
                tax = SingletonMonoBehaviour<GameManager>.Instance.GetFestivalBoost(tax);

                SingletonMonoBehaviour<GameManager>.Instance.GameController.m_TaxCoin += tax;
                
                // Only ships, trains, helicopters, light planes and planes have lane flags, and
                // m_FixLaneNum must be a valid index into the matching array.
                if (m_FixLane == true)
                {
                    if (m_VehicleType == VehicleType.Ship)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_ShipLineOn[m_FixLaneNum] = false;
                    }
                    else if (m_VehicleType == VehicleType.Train)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_TrainLineOn[m_FixLaneNum] = false;
                    }
                    else if (m_VehicleType == VehicleType.Helicopter)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_HelicopterLineOn[m_FixLaneNum] = false;
                    }
                    else if (m_VehicleType == VehicleType.LightPlane)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_LightPlaneLineOn[m_FixLaneNum] = false;
                    }
                    else if (m_VehicleType == VehicleType.Plane)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager.m_PlaneLineOn[m_FixLaneNum] = false;
                    }
                }

                // Despawned last, after all the bookkeeping that reads this component's fields.
                SingletonMonoBehaviour<SpawnManager>.Instance.DeSpawn("Vehicles", m_Tr);
            }
        }
    }
}
