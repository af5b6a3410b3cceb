/*
 * Each frame Update takes in new PR levels and new ardor keys as ready-time entries first. Then,
 * while m_isSpawn is true and m_SpawnGap seconds have passed since the last spawn, it tries to put
 * one ready vehicle on the road. Ready times live in two maps, PR levels by index and ardor cars
 * by key. An entry leaves its map when its vehicle spawns and comes back through ResetVehicle or
 * ResetArdorVehicle with its stand-by delay. Lane counts stay 0, so nothing spawns, until
 * RefreshLanePoint gets a city level row; SetMovePointNumber picks which MovePoint set supplies
 * the lanes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city's traffic: one vehicle for each PR level reached and each bought ardor car. A vehicle
/// drives a lane of its type from a start point to an end point, and once it has arrived it waits its
/// stand-by time and drives again. The city level opens the lanes (a type with no lane waits); cars
/// share their lanes, the other types take one vehicle per free lane. Nothing enters the road while
/// m_isSpawn is false.
/// </summary>
public class VehicleManager : MonoBehaviour
{
    /// <summary>
    /// The lane points for one camera point: start n and end n of a type make its lane n. An end point
    /// lies on its start's line (same y and z) along x, on either side.
    /// </summary>
    [Serializable]
    public class MovePoint
    {
        /// <summary>
        /// Start and end lists are matched by index, and only the first min(start count, end count)
        /// pairs are used as lanes.
        /// </summary>
        public List<Transform> m_CarStartPoints = new List<Transform>();
        public List<Transform> m_CarEndPoints = new List<Transform>();
        public List<Transform> m_TrainStartPoints = new List<Transform>();
        public List<Transform> m_TrainEndPoints = new List<Transform>();
        public List<Transform> m_ShipStartPoints = new List<Transform>();
        public List<Transform> m_ShipEndPoints = new List<Transform>();
        public List<Transform> m_HelicopterStartPoints = new List<Transform>();
        public List<Transform> m_HelicopterEndPoints = new List<Transform>();
        public List<Transform> m_LightPlaneStartPoints = new List<Transform>();
        public List<Transform> m_LightPlaneEndPoints = new List<Transform>();
        public List<Transform> m_PlaneStartPoints = new List<Transform>();
        public List<Transform> m_PlaneEndPoints = new List<Transform>();
    }

    /// <summary>
    /// Size of each busy-flag array; lanes at index 10 and above are never used by flagged types,
    /// even if the city level and point lists allow more.
    /// </summary>
    private const int m_MaxFixLaneNumber = 10;

    /// <summary>
    /// One entry per camera point, filled in the inspector; GetMovePoint picks one by
    /// m_MovePointNumber.
    /// </summary>
    public List<MovePoint> m_MovePointList = new List<MovePoint>();
    /// <summary>
    /// Minimum seconds between two spawns; it restarts only after a successful spawn, so a blocked
    /// try is retried the next frame.
    /// </summary>
    public float m_SpawnGap = 0.5f;

    /// <summary>
    /// Starts false, so Update spawns nothing until another class sets it; UIGameTip sets it true
    /// when the first-login tip closes.
    /// </summary>
    [HideInInspector] public bool m_isSpawn;
    /// <summary>
    /// Vehicles created by SpawnVehicle, split by whether they carry an ardor key; GetTapGold sums
    /// m_TapCoin over both lists.
    /// </summary>
    [HideInInspector] public List<VehicleController> m_VehicleList = new List<VehicleController>();
    [HideInInspector] public List<VehicleController> m_ArdorVehicleList = new List<VehicleController>();

    /// <summary>
    /// Lane counts per type from the current city level row; they stay 0 until RefreshLanePoint
    /// runs, which keeps every type off the road.
    /// </summary>
    [HideInInspector] public int m_CarLaneNumber;
    [HideInInspector] public int m_TrainLaneNumber;
    [HideInInspector] public int m_ShipLaneNumber;
    [HideInInspector] public int m_HelicopterLaneNumber;
    [HideInInspector] public int m_LightPlaneLaneNumber;
    [HideInInspector] public int m_PlaneLaneNumber;

    /// <summary>
    /// Per-lane busy flags for the types that keep one vehicle per lane; cars have none and pick a
    /// random lane. SpawnVehicle sets a flag true when it fills that lane.
    /// </summary>
    [HideInInspector] public bool[] m_ShipLineOn;
    [HideInInspector] public bool[] m_TrainLineOn;
    [HideInInspector] public bool[] m_HelicopterLineOn;
    [HideInInspector] public bool[] m_LightPlaneLineOn;
    [HideInInspector] public bool[] m_PlaneLineOn;

    /// <summary>
    /// Camera point number, counted from 1; it starts at 1 so the first MovePoint is used before
    /// SetMovePointNumber is called.
    /// </summary>
    private int m_MovePointNumber = 1;
    /// <summary>
    /// Highest PR level already turned into ready entries; it starts at 0, so the first Update
    /// queues every level from 1 up to the player's.
    /// </summary>
    private int m_PRLevel;
    /// <summary>
    /// Ardor keys already taken in, in the order they were found; SpawnReadyVehicle scans them in
    /// this order.
    /// </summary>
    private List<string> m_ArdorKeyList = new List<string>();
    /// <summary>
    /// Ready time per PR level index, sorted so the lowest ready level is tried first; an entry is
    /// removed when its vehicle spawns.
    /// </summary>
    private SortedDictionary<int, float> m_VehicleReadyTime = new SortedDictionary<int, float>();
    private Dictionary<string, float> m_ArdorReadyTime = new Dictionary<string, float>();
    /// <summary>
    /// Time.time before which Update tries no spawn; it starts at 0, so the first allowed frame may
    /// spawn at once.
    /// </summary>
    private float m_NextSpawnTime;
    private Transform m_VehicleParent;

    void Awake()
    {
        // Registered in Awake, so Start methods and other classes can already reach it through
        // GameManager.
        SingletonMonoBehaviour<GameManager>.Instance.VehicleManager = this;

        m_ShipLineOn = new bool[m_MaxFixLaneNumber];
        m_TrainLineOn = new bool[m_MaxFixLaneNumber];
        m_HelicopterLineOn = new bool[m_MaxFixLaneNumber];
        m_LightPlaneLineOn = new bool[m_MaxFixLaneNumber];
        m_PlaneLineOn = new bool[m_MaxFixLaneNumber];

        // A new root object groups every spawned vehicle under one parent in the hierarchy.
        m_VehicleParent = new GameObject("Vehicles").transform;
    }

    void Update()
    {
        UserInfo userInfo = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        // If PRLevel drops, nothing is dequeued and m_PRLevel keeps the higher value, so levels up
        // to it are not queued again when it climbs back.
        if (userInfo.PRLevel > m_PRLevel)
        {
            UpdatePRVehicleList();
        }

        // Only the counts are compared, so a change that keeps the count, such as a swapped key,
        // is not noticed.
        if (userInfo.ArdorCarList.Count != m_ArdorKeyList.Count)
        {
            UpdateArdorCarList();
        }

        // The tracking above runs even while spawning is paused, so vehicles earned during the
        // pause are ready as soon as m_isSpawn turns true.
        if (m_isSpawn == false || Time.time < m_NextSpawnTime)
        {
            return;
        }

        // At most one vehicle spawns per call; with m_SpawnGap 0.5 and free lanes, three ready
        // vehicles enter at t, t + 0.5 and t + 1.0.
        if (SpawnReadyVehicle())
        {
            m_NextSpawnTime = Time.time + m_SpawnGap;
        }
    }

    /// <summary>
    /// Totals m_TapCoin over every vehicle in both lists; returns 0 when there are none.
    /// </summary>
    public long GetTapGold()
    {
        long gold = 0;
        for (int i = 0; i < m_VehicleList.Count; i++)
        {
            gold += m_VehicleList[i].m_TapCoin;
        }

        for (int i = 0; i < m_ArdorVehicleList.Count; i++)
        {
            gold += m_ArdorVehicleList[i].m_TapCoin;
        }

        return gold;
    }

    public void ResetVehicle(int index)
    {
        // Re-queues this PR vehicle for StanBy seconds from now; StanBy 3 at Time.time 10 gives
        // 13. An index with no table row is ready at once, and SpawnReadyVehicle then drops it.
        TBPRLevel tbPRLevel = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(index);
        m_VehicleReadyTime[index] = Time.time + (tbPRLevel != null ? tbPRLevel.StanBy : 0f);
    }

    public void ResetArdorVehicle(string key)
    {
        // Works like ResetVehicle, keyed by ardor key; the key must already be in m_ArdorKeyList,
        // or SpawnReadyVehicle never looks at it.
        TBArdorVehicle tbArdorVehicle = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicle(key);
        m_ArdorReadyTime[key] = Time.time + (tbArdorVehicle != null ? tbArdorVehicle.StanBy : 0f);
    }

    public void RefreshLanePoint(TBCityLevel tbCityLevel)
    {
        // A null row keeps the previous lane counts.
        if (tbCityLevel == null)
        {
            return;
        }

        // Counts are copied as given; SpawnVehicle later caps each one by the lane points present,
        // so Car 3 with two car start points gives two lanes.
        m_CarLaneNumber = tbCityLevel.Car;
        m_TrainLaneNumber = tbCityLevel.Train;
        m_ShipLaneNumber = tbCityLevel.Ship;
        m_HelicopterLaneNumber = tbCityLevel.Helicopter;
        m_LightPlaneLaneNumber = tbCityLevel.LightPlane;
        m_PlaneLaneNumber = tbCityLevel.Plane;
    }

    public void SetMovePointNumber(int cameraNumber)
    {
        // Stored as given; GetMovePoint clamps it at use, so any int is accepted here.
        m_MovePointNumber = cameraNumber;
    }

    public void UpdateArdorCarList()
    {
        List<string> ardorCarList = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.ArdorCarList;
        // Adds only keys not yet known; keys dropped from the save stay here, and a duplicate key
        // is taken in once.
        for (int i = 0; i < ardorCarList.Count; i++)
        {
            if (m_ArdorKeyList.Contains(ardorCarList[i]) == false)
            {
                m_ArdorKeyList.Add(ardorCarList[i]);
                // Time.time makes a newly bought car ready at once, not after its StanBy.
                m_ArdorReadyTime[ardorCarList[i]] = Time.time;
            }
        }
    }

    private void UpdatePRVehicleList()
    {
        int prLevel = SingletonMonoBehaviour<GameManager>.Instance.UserInfo.PRLevel;
        List<TBPRLevel> prLevelList = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevelList();
        for (int i = 0; i < prLevelList.Count; i++)
        {
            // Queues each row whose index lies in (m_PRLevel, prLevel], ready now; going from 2 to
            // 4 queues rows 3 and 4, and index gaps in the table are skipped.
            if (prLevelList[i].Idx > m_PRLevel && prLevelList[i].Idx <= prLevel)
            {
                m_VehicleReadyTime[prLevelList[i].Idx] = Time.time;
            }
        }

        // Stored after the loop, so the next rise queues only the newly reached levels.
        m_PRLevel = prLevel;
    }

    private bool SpawnReadyVehicle()
    {
        // SortedDictionary walks keys in ascending order, so the lowest ready PR level is tried
        // first, and PR vehicles are tried before ardor cars.
        foreach (KeyValuePair<int, float> ready in m_VehicleReadyTime)
        {
            if (ready.Value <= Time.time)
            {
                TBPRLevel tbPRLevel = SingletonMonoBehaviour<TableManager>.Instance.GetPRLevel(ready.Key);
                // A missing row counts as done, so its entry is dropped; a false from SpawnVehicle
                // keeps the entry and the loop moves on to the next ready one.
                if (tbPRLevel == null || SpawnVehicle(tbPRLevel.Prefab, tbPRLevel.Type, tbPRLevel.Speed, tbPRLevel.TapMargin, tbPRLevel.TaxMargin, ready.Key, string.Empty))
                {
                    // Removing inside foreach works only because the method returns right after;
                    // letting the loop continue would throw on the next step.
                    m_VehicleReadyTime.Remove(ready.Key);
                    return true;
                }
            }
        }

        // Ardor cars are tried in the order their keys were taken in, and only once no PR vehicle
        // could spawn.
        for (int i = 0; i < m_ArdorKeyList.Count; i++)
        {
            string key = m_ArdorKeyList[i];
            if (m_ArdorReadyTime.ContainsKey(key) && m_ArdorReadyTime[key] <= Time.time)
            {
                TBArdorVehicle tbArdorVehicle = SingletonMonoBehaviour<TableManager>.Instance.GetArdorShopVehicle(key);
                if (tbArdorVehicle == null || SpawnVehicle(tbArdorVehicle.Prefab, tbArdorVehicle.Type, tbArdorVehicle.Speed, tbArdorVehicle.TapMargin, tbArdorVehicle.TaxMargin, 0, key))
                {
                    // Dropped from the ready map, but the key stays in m_ArdorKeyList so
                    // ResetArdorVehicle can re-queue it.
                    m_ArdorReadyTime.Remove(key);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Puts the vehicle on a lane of its type; false when it must wait for one. A prefab that cannot be
    /// made gives true too, so the vehicle is dropped rather than tried again each frame.
    /// </summary>
    private bool SpawnVehicle(string prefab, string type, float speed, long tapCoin, long taxCoin, int index, string ardorKey)
    {
        // Enum.Parse throws on a type string that names no VehicleType, which ends this frame's
        // Update with an exception.
        VehicleType vehicleType = (VehicleType)Enum.Parse(typeof(VehicleType), type);
        MovePoint movePoint = GetMovePoint();
        // Null only when m_MovePointList is null or empty; then nothing spawns and every entry
        // waits.
        if (movePoint == null)
        {
            return false;
        }

        List<Transform> startPoints = GetStartPoints(movePoint, vehicleType);
        List<Transform> endPoints = GetEndPoints(movePoint, vehicleType);
        // Usable lanes are the smallest of the city level's count and the start and end point
        // counts; 3 allowed with 4 starts and 2 ends gives 2.
        int laneCount = Mathf.Min(GetLaneNumber(vehicleType), Mathf.Min(startPoints.Count, endPoints.Count));
        // Zero lanes means the type is not open at this city level or this camera point has no
        // points for it; false keeps the vehicle queued.
        if (laneCount <= 0)
        {
            return false;
        }

        bool[] lineOn = GetLineOn(vehicleType);
        int lane = -1;
        if (lineOn == null)
        {
            // Cars have no busy flags: a lane from 0 to laneCount - 1 is picked at random and
            // shared with any cars already on it.
            lane = UnityEngine.Random.Range(0, laneCount);
        }
        else
        {
            // The first free lane wins, looking at no more than 10 flags; with every lane taken,
            // the vehicle waits.
            for (int i = 0; i < laneCount && i < lineOn.Length; i++)
            {
                if (lineOn[i] == false)
                {
                    lane = i;
                    break;
                }
            }

            if (lane < 0)
            {
                return false;
            }
        }

        Transform startPoint = startPoints[lane];
        Transform endPoint = endPoints[lane];
        // A null entry in the point lists leaves the vehicle queued; no lane flag has been set
        // yet.
        if (startPoint == null || endPoint == null)
        {
            return false;
        }

        // Returning true when the spawn gives null drops the vehicle, and the lane is not flagged
        // yet, so none stays held.
        Transform tr = SingletonMonoBehaviour<SpawnManager>.Instance.Spawn("Vehicles", prefab, DirectoryPath.Prefabs_Vehicle, m_VehicleParent);
        if (tr == null)
        {
            return true;
        }

        VehicleController vehicle = tr.GetComponent<VehicleController>();
        // A prefab without a VehicleController is logged, returned to the Vehicles pool and
        // dropped.
        if (vehicle == null)
        {
            MUtil.LogError("Not Exist VehicleController : " + prefab);
            SingletonMonoBehaviour<SpawnManager>.Instance.DeSpawn("Vehicles", tr);
            return true;
        }

        // An end point without a BoxCollider gets one on its first use and keeps it for later
        // spawns.
        if (endPoint.GetComponent<BoxCollider>() == null)
        {
            endPoint.gameObject.AddComponent<BoxCollider>();
        }

        // The ardor flag follows from a non-empty key, so PR vehicles, passed string.Empty and
        // their level as index, go into m_VehicleList, while ardor cars get index 0.
        vehicle.m_VehicleManager = this;
        vehicle.m_Index = index;
        vehicle.m_MoveSpeed = speed;
        vehicle.m_VehicleType = vehicleType;
        vehicle.m_EndPoint = endPoint;
        vehicle.m_TapCoin = tapCoin;
        vehicle.m_TaxCoin = taxCoin;
        vehicle.m_FixLane = lineOn != null;
        vehicle.m_FixLaneNum = lane;
        vehicle.m_ArdorVehicle = ardorKey != string.Empty;
        vehicle.m_ArdorKey = ardorKey;

        // The flag is set only after every failure exit above, so a dropped or waiting vehicle
        // never holds a lane.
        if (lineOn != null)
        {
            lineOn[lane] = true;
        }

        tr.position = startPoint.position;
        tr.rotation = startPoint.rotation;

        if (vehicle.m_ArdorVehicle)
        {
            m_ArdorVehicleList.Add(vehicle);
        }
        else
        {
            m_VehicleList.Add(vehicle);
        }

        // The argument is true when the end point lies at a greater x; start x 0 and end x 20 give
        // true, and equal x gives false.
        vehicle.StartRace(endPoint.position.x > startPoint.position.x);
        return true;
    }

    private MovePoint GetMovePoint()
    {
        if (m_MovePointList == null || m_MovePointList.Count == 0)
        {
            return null;
        }

        // Camera numbers count from 1: number 2 picks index 1, while 0 or a number past the end is
        // clamped to the first or last entry.
        return m_MovePointList[Mathf.Clamp(m_MovePointNumber - 1, 0, m_MovePointList.Count - 1)];
    }

    private int GetLaneNumber(VehicleType type)
    {
        switch (type)
        {
            case VehicleType.Car: return m_CarLaneNumber;
            case VehicleType.Train: return m_TrainLaneNumber;
            case VehicleType.Ship: return m_ShipLaneNumber;
            case VehicleType.Helicopter: return m_HelicopterLaneNumber;
            case VehicleType.LightPlane: return m_LightPlaneLaneNumber;
            // Plane and any other unlisted VehicleType fall through to the plane lane count.
            default: return m_PlaneLaneNumber;
        }
    }

    private bool[] GetLineOn(VehicleType type)
    {
        switch (type)
        {
            case VehicleType.Train: return m_TrainLineOn;
            case VehicleType.Ship: return m_ShipLineOn;
            case VehicleType.Helicopter: return m_HelicopterLineOn;
            case VehicleType.LightPlane: return m_LightPlaneLineOn;
            case VehicleType.Plane: return m_PlaneLineOn;
            // Car, and any type not listed, has no busy flags, which makes SpawnVehicle pick a
            // random shared lane.
            default: return null;
        }
    }

    private List<Transform> GetStartPoints(MovePoint movePoint, VehicleType type)
    {
        switch (type)
        {
            case VehicleType.Car: return movePoint.m_CarStartPoints;
            case VehicleType.Train: return movePoint.m_TrainStartPoints;
            case VehicleType.Ship: return movePoint.m_ShipStartPoints;
            case VehicleType.Helicopter: return movePoint.m_HelicopterStartPoints;
            case VehicleType.LightPlane: return movePoint.m_LightPlaneStartPoints;
            // Anything not listed, Plane included, uses the plane start points.
            default: return movePoint.m_PlaneStartPoints;
        }
    }

    private List<Transform> GetEndPoints(MovePoint movePoint, VehicleType type)
    {
        switch (type)
        {
            case VehicleType.Car: return movePoint.m_CarEndPoints;
            case VehicleType.Train: return movePoint.m_TrainEndPoints;
            case VehicleType.Ship: return movePoint.m_ShipEndPoints;
            case VehicleType.Helicopter: return movePoint.m_HelicopterEndPoints;
            case VehicleType.LightPlane: return movePoint.m_LightPlaneEndPoints;
            // Anything not listed, Plane included, uses the plane end points.
            default: return movePoint.m_PlaneEndPoints;
        }
    }
}
