/*
 * Sets up and starts the player: Main has Scenes.Register fill the hooks and tables on
 * SceneObjects and Player and register three scene builders by name, then passes Player.Run the
 * chosen scene name and the console streams. Register starts the coupon sheet server once, and
 * both the Intro and the Game builders capture the one address it returns. Those two builders
 * begin with Managers, which adds the managers kept across scenes only when no object named
 * GameManager is found. Game then builds the camera points, vehicle lanes and city blocks, and
 * passes the lists it made to the components it creates through Add.
 */
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;

/// <summary>
/// The host's part: registers the game's scenes (what the missing scene files would have held)
/// and runs the player on standard input. Usage: Player [Intro|Game|CameraControl].
/// </summary>
public static class Program
{
    /// <summary>
    /// Register is called before Run, so all three scene names are registered by the time the
    /// player starts; with no argument the first scene is Intro, and any first argument is passed
    /// on as given.
    /// </summary>
    public static void Main( string[] args )
    {
        Scenes.Register();
        Player.Run( args.Length > 0 ? args[0] : "Intro", Console.In, Console.Out );
    }
}

/// <summary>
/// Builders for the Intro, Game and CameraControl scenes, and the small helpers they share.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Registers the scenes, the prefabs' components and the screens' concrete classes.
    /// </summary>
    public static void Register()
    {
        // IsAssignableFrom holds for UIMenu itself as well as for every type deriving from it.
        SceneObjects.MakesGameType = type => typeof( UIMenu ).IsAssignableFrom( type );
        Player.ScreenType = typeof( UIMenu );
        Player.VehicleType = typeof( VehicleController );
        // Each prefab path is tied to the components listed after it; the particle and vehicle
        // entries use the folder path alone, while the loading image adds a name to the UI folder
        // path.
        SceneObjects.RegisterPrefab( DirectoryPath.Prefabs_UI + "LoadingImage", typeof( UILoadingImageTextSet ) );
        SceneObjects.RegisterPrefab( DirectoryPath.Prefabs_Particle, typeof( DespawnReservation ) );
        SceneObjects.RegisterPrefab( DirectoryPath.Prefabs_Vehicle, typeof( VehicleController ), typeof( BoxCollider ) );
        // Thirteen field names, given as strings, are each mapped to the concrete screen type to
        // use for that field.
        SceneObjects.ConcreteFields["m_UIUpgrade"] = typeof( UIUpgrade );
        SceneObjects.ConcreteFields["m_UIShopVehicle"] = typeof( UIShopVehicle );
        SceneObjects.ConcreteFields["m_UIImageMessage"] = typeof( UIImageMessage );
        SceneObjects.ConcreteFields["m_UITextMessage"] = typeof( UITextMessage );
        SceneObjects.ConcreteFields["m_UIOption"] = typeof( UIOption );
        SceneObjects.ConcreteFields["m_UIGameTip"] = typeof( UIGameTip );
        SceneObjects.ConcreteFields["m_UIFestivalLevelEffect"] = typeof( UIFestivalEffect );
        SceneObjects.ConcreteFields["m_UIArdor"] = typeof( UIArdor );
        SceneObjects.ConcreteFields["m_UIFestival"] = typeof( UIFestival );
        SceneObjects.ConcreteFields["m_UIMission"] = typeof( UIMission );
        SceneObjects.ConcreteFields["m_UIAcountShop"] = typeof( UIAcountShop );
        SceneObjects.ConcreteFields["m_UIPackageShop"] = typeof( UIPackageShop );
        SceneObjects.ConcreteFields["m_UIQuit"] = typeof( UIQuit );

        // The address is taken once here and captured by both the Intro and the Game builders, so
        // every load of either scene hands Managers the same address.
        string couponUrl = CouponSheetServer.Start();
        Engine.RegisterScene( "Intro", () => Intro( couponUrl ) );
        Engine.RegisterScene( "Game", () => Game( couponUrl ) );
        // CameraControlRig takes no address and never calls Managers.
        Engine.RegisterScene( "CameraControl", CameraControlRig );
    }

    /// <summary>
    /// Adds the component to a new object while it is inactive, so that setup fills what the scene
    /// would have held before Awake runs.
    /// </summary>
    static T Add<T>( string name, Action<T> setup, Transform parent = null ) where T : Component
    {
        // Setup runs while the object is inactive and it is only activated after setup returns, so
        // an exception in setup leaves the object inactive.
        GameObject go = SceneObjects.Create( name, parent );
        go.SetActive( false );
        T component = go.AddComponent<T>();
        setup( component );
        go.SetActive( true );
        return component;
    }

    /// <summary>
    /// Names the object after the component's type and marks it with DontDestroyOnLoad so it
    /// outlives scene loads; unlike Add it takes no setup callback.
    /// </summary>
    static T Kept<T>() where T : Component
    {
        T component = SceneObjects.Add<T>( typeof( T ).Name );
        UnityEngine.Object.DontDestroyOnLoad( component.gameObject );
        return component;
    }

    /// <summary>
    /// The managers kept across scenes, each finding in its Awake what the earlier ones set up,
    /// then the intro screen.
    /// </summary>
    static void Managers( string couponUrl )
    {
        // Once the managers exist, a later load of Intro or Game finds the kept GameManager object
        // and adds none again, so CouponURL is assigned only on the first call.
        if( GameObject.Find( "GameManager" ) != null )
            return;

        Kept<TableManager>();
        Kept<GameManager>().CouponURL = couponUrl;
        Kept<SoundManager>();
        Kept<SpawnManager>();
        Kept<AnalyticsManager>();
        Kept<InAppManager>();
        Kept<AndroidPluginManager>();
    }

    static void Intro( string couponUrl )
    {
        Managers( couponUrl );
        // The title's localization key is assigned through Idx on the component Add returns.
        SceneObjects.Add<UILocalText>( "UILabelIntroTitle" ).Idx = "Name_CityLevel_English";
        IntroContoller intro = SceneObjects.Add<IntroContoller>( "IntroContoller" );
        // The title art for each language stands as a label naming it.
        intro.m_Title_KR.AddComponent<UILabel>().text = "Title KR";
        intro.m_Title_US.AddComponent<UILabel>().text = "Title US";
        intro.m_Title_CN.AddComponent<UILabel>().text = "Title CN";
        intro.m_Title_TW.AddComponent<UILabel>().text = "Title TW";
    }

    /// <summary>
    /// The city: three camera points, a lane of each vehicle type (three car lanes) crossing the
    /// city from x 6 to x -6, three blocks of five buildings, then the game and its screens.
    /// </summary>
    static void Game( string couponUrl )
    {
        Managers( couponUrl );

        Add<CameraController>( "CameraController", camera =>
        {
            // Point i sits at height 10 + 5i and depth -10 - 5i, so the three points are (0, 10,
            // -10), (0, 15, -15) and (0, 20, -20), each higher and further back than the one
            // before.
            for( int i = 0; i < 3; i++ )
            {
                Transform point = SceneObjects.Create( "CameraPoint" + ( i + 1 ), camera.transform ).transform;
                point.position = new Vector3( 0f, 10f + 5f * i, -10f - 5f * i );
                camera.m_CameraPoints.Add( point );
            }
        } );

        Add<VehicleManager>( "VehicleManager", vehicles =>
        {
            // One MovePoint holds the start and end lists of all six vehicle types, and it joins
            // m_MovePointList only after every lane has been filled.
            VehicleManager.MovePoint lanes = new VehicleManager.MovePoint();
            // Each type gets its own band of z, ten apart: the three car lanes lie at z 0, 3 and
            // 6, the train lane at 10, and so on up to the plane lane at 50.
            Lanes( vehicles.transform, "Car", 3, 0f, lanes.m_CarStartPoints, lanes.m_CarEndPoints );
            Lanes( vehicles.transform, "Train", 1, 10f, lanes.m_TrainStartPoints, lanes.m_TrainEndPoints );
            Lanes( vehicles.transform, "Ship", 1, 20f, lanes.m_ShipStartPoints, lanes.m_ShipEndPoints );
            Lanes( vehicles.transform, "Helicopter", 1, 30f, lanes.m_HelicopterStartPoints, lanes.m_HelicopterEndPoints );
            Lanes( vehicles.transform, "LightPlane", 1, 40f, lanes.m_LightPlaneStartPoints, lanes.m_LightPlaneEndPoints );
            Lanes( vehicles.transform, "Plane", 1, 50f, lanes.m_PlaneStartPoints, lanes.m_PlaneEndPoints );
            vehicles.m_MovePointList.Add( lanes );
        } );

        BlockManager blockManager = SceneObjects.Add<BlockManager>( "City" );
        for( int i = 0; i < 3; i++ )
        {
            Block block = SceneObjects.Add<Block>( "Block" + ( i + 1 ), blockManager.transform );
            for( int j = 0; j < 5; j++ )
            {
                // Buildings are numbered i * 5 + j + 1 across blocks, so names run from Building1
                // to Building15; the first building of the second block (i 1, j 0) is Building6.
                Building building = SceneObjects.Add<Building>( "Building" + ( i * 5 + j + 1 ), block.transform );
                // The building's model stands as a label naming it.
                building.m_Build.gameObject.AddComponent<UILabel>().text = building.name;
                block.m_BuilingList.Add( building );
            }
            blockManager.m_BlockList.Add( block );
        }
        // SetBlock is called only after all three blocks, each with its five buildings, are in
        // m_BlockList.
        blockManager.SetBlock();

        // The controller gets a copy of the list, so later adds to or removals from the manager's
        // list don't reach it, though both lists hold the same Block objects.
        Add<GameController>( "GameController", game => game.m_BlockList = new List<Block>( blockManager.m_BlockList ) );
        Add<UIManager>( "UIManager", ui =>
        {
            // Each shop tab's rows lie under its page, and the notice and sound markers stand as labels.
            Tabs( ui.m_UIArdor.GetComponent<UIArdor>() );
            // The vehicle shop is fetched once because its tabs and its two notices are all used
            // below.
            UIShopVehicle shopVehicle = ui.m_UIShopVehicle.GetComponent<UIShopVehicle>();
            Tabs( shopVehicle );
            foreach( GameObject notice in new[] { ui.VehicleNotice, shopVehicle.CarNotice, shopVehicle.EtcVehicleNotice } )
                notice.AddComponent<UILabel>().text = "New";
            UIOption option = ui.m_UIOption.GetComponent<UIOption>();
            option.m_UISoundOn.AddComponent<UILabel>().text = "On";
            option.m_UISoundOff.AddComponent<UILabel>().text = "Off";
            // The package shop's value labels, one for each item of the set.
            UIPackageShop package = ui.m_UIPackageShop.GetComponent<UIPackageShop>();
            package.m_UILabelRubyValue = new[] { Label( "RubyValue", package.transform ) };
            package.m_UILabelFestivalValue = new[] { Label( "FestivalValue", package.transform ) };
            package.m_UILabelArdorValue = new[] { Label( "ArdorValue", package.transform ) };
            package.m_UILabelAutoTouchValue = new[] { Label( "AutoTouchValue", package.transform ) };
        } );
    }

    /// <summary>
    /// Puts each of the shop's four grids (car, TSP, ETC, ruby) under its matching page object; the
    /// overload below does the same for UIShopVehicle.
    /// </summary>
    static void Tabs( UIArdor shop )
    {
        Page( shop.m_UIGridCar, shop.m_CarParent );
        Page( shop.m_UIGridTSP, shop.m_TSPParent );
        Page( shop.m_UIGridETC, shop.m_ETCParent );
        Page( shop.m_UIGridRuby, shop.m_RubyParent );
    }

    static void Tabs( UIShopVehicle shop )
    {
        Page( shop.m_UIGridCar, shop.m_CarParent );
        Page( shop.m_UIGridTSP, shop.m_TSPParent );
        Page( shop.m_UIGridETC, shop.m_ETCParent );
        Page( shop.m_UIGridRuby, shop.m_RubyParent );
    }

    static void Page( UIGrid grid, GameObject page )
    {
        // Setting Transform.parent keeps the grid's world position and changes only its parent.
        grid.transform.parent = page.transform;
    }

    static UILabel Label( string name, Transform parent )
    {
        // Returns the new label so the caller can store it, as the package shop's one-element
        // arrays do.
        return SceneObjects.Create( name, parent ).AddComponent<UILabel>();
    }

    /// <summary>
    /// Makes count lanes, each a start at x 6 and an end at x -6 on the same z, 3 apart per lane;
    /// starts and ends are added in the same order, so index k of one list pairs with index k of
    /// the other. For example, Car with count 3 and z 0 gives CarStart1 to CarStart3 at z 0, 3 and
    /// 6. A count of zero makes nothing.
    /// </summary>
    static void Lanes( Transform parent, string type, int count, float z, List<Transform> starts, List<Transform> ends )
    {
        for( int i = 0; i < count; i++ )
        {
            Transform start = SceneObjects.Create( type + "Start" + ( i + 1 ), parent ).transform;
            start.position = new Vector3( 6f, 0f, z + 3f * i );
            starts.Add( start );
            Transform end = SceneObjects.Create( type + "End" + ( i + 1 ), parent ).transform;
            end.position = new Vector3( -6f, 0f, z + 3f * i );
            // Only end points get a collider; the start points have none.
            end.gameObject.AddComponent<BoxCollider>();
            ends.Add( end );
        }
    }

    /// <summary>
    /// The CameraControl rig: a main camera following a target, a second camera, and a
    /// location to jump to.
    /// </summary>
    static void CameraControlRig()
    {
        GameObject root = new GameObject( "CameraRig" );
        root.transform.position = new Vector3( 0f, 10f, -10f );
        Camera main = new GameObject( "MainCamera" ).AddComponent<Camera>();
        // Parenting after creation keeps the camera's world position, so the main camera stays at
        // the origin with a local position of (0, -10, 10) under the root at (0, 10, -10).
        main.transform.parent = root.transform;
        main.orthographic = true;
        Camera second = new GameObject( "SecondCamera" ).AddComponent<Camera>();
        second.transform.parent = root.transform;
        // This sets the world position after parenting, so the second camera's local position
        // under the root is (0, 10, -10); the target and the location stay outside the rig.
        second.transform.position = new Vector3( 0f, 20f, -20f );
        Transform target = new GameObject( "Target" ).transform;
        Transform location = new GameObject( "Location1" ).transform;
        location.position = new Vector3( 50f, 0f, 50f );

        GameObject rig = new GameObject( "CameraControl" );
        // The rig follows the same pattern as Add: it stays inactive while the five camera and
        // transform references are set, and is activated only after.
        rig.SetActive( false );
        CameraControl control = rig.AddComponent<CameraControl>();
        control.mainCamera = main;
        control.secondCamera = second;
        control.mainCameraTransform = main.transform;
        control.targetObjectTransform = target;
        control.moveToLocation1 = location;
        rig.SetActive( true );
    }
}
