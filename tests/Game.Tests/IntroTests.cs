/*
 * Checks the intro scene: the language-specific title, the touch-to-start label once the plug-ins
 * answer, and the tap into loading and Game. It also checks that analytics consent is asked only
 * once. On a loaded intro, it checks the user info's save and load round trip and the spawn pool's
 * reuse.
 */
using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;
using Xunit;

public class IntroTests : GameTest
{
    [Fact]
    public void IntroShowsTouchToStartOnlyAfterThePlugInsAnswered()
    {
        // Set before Load so that the intro reads Korean as the system language; the constructor
        // clears it for every other test.
        Environment.SetEnvironmentVariable( "UNITY_SYSTEM_LANGUAGE", "Korean" );
        Load( "Intro" );
        Assert.Equal( "Title KR", Label( "Title_KR" ) );
        Assert.Null( Label( "Title_US" ) );
        Assert.Equal( "Version.1.0", Label( "UILabelVersionCode" ) );
        // Touch to start stays hidden until the plug-ins answer, which three seconds allow.
        Assert.Null( Label( "UILabelStartToTouch" ) );

        Frames( 3 );
        Assert.Equal( "Touch to start [KR]", Label( "UILabelStartToTouch" ) );
        Assert.Contains( "[Analytics] StartSession", Log.ToString() );
        NoExceptions();
    }

    [Fact]
    public void TapAfterTouchToStartShowsTheLoadingImageAndLoadsGame()
    {
        Load( "Intro" );
        Frames( 3 );
        // The same as the Tap helper; one step shows the loading label, and two seconds reach
        // Game.
        Input.Device.Tap();
        Engine.Step();
        Assert.Equal( "Loading...", Label( "UILabelLoading" ) );
        Frames( 2 );
        Assert.Equal( "Game", Engine.LoadedScene );
        NoExceptions();
    }

    [Fact]
    public void AnalyticsConsentIsAskedOnceAndStored()
    {
        Load( "Intro" );
        Frames( 1 );
        Assert.Contains( "analytics consent asked", Log.ToString() );
        // After the first ask, AnalyticsPermissionFirst is off and permission is on.
        Assert.False( SingletonMonoBehaviour<AndroidPluginManager>.Instance.AnalyticsPermissionFirst );
        Assert.True( SingletonMonoBehaviour<AndroidPluginManager>.Instance.AnalyticsPermission );
        Assert.True( SingletonMonoBehaviour<AnalyticsManager>.Instance.m_UseAnalytics );
        Engine.Quit();

        // Unlike Restart, this keeps the plain singletons of the first run; the consent line stays
        // at one while a second session starts.
        Engine.Reset();
        Scenes.Register();
        Load( "Intro" );
        Frames( 1 );
        Assert.Equal( 1, Count( "analytics consent asked" ) );
        Assert.Equal( 2, Count( "[Analytics] StartSession" ) );
    }

    [Fact]
    public void SaveAndLoadKeepTheUserInfo()
    {
        Load( "Intro" );
        UserInfo info = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        info.CityLevel = 7;
        // The value is larger than an int, so the round trip checks that gold keeps its full long
        // value.
        info.TotalGold = 123456789012;
        info.LastLogoutTime = new DateTime( 2026, 5, 4, 3, 2, 1 );
        info.LoginTimeList.Add( new DateTime( 2026, 1, 1 ) );
        info.ArdorCarList.Add( "ArdorCar01" );
        info.CouponUseage["CITY2020"] = true;
        Assert.True( Singleton<DataManager>.Instance.Save() );

        SingletonMonoBehaviour<GameManager>.Instance.UserInfo = new UserInfo();
        Assert.True( Singleton<DataManager>.Instance.Load( string.Empty ) );
        UserInfo loaded = SingletonMonoBehaviour<GameManager>.Instance.UserInfo;
        Assert.Equal( 7, loaded.CityLevel );
        Assert.Equal( 123456789012, loaded.TotalGold );
        Assert.Equal( new DateTime( 2026, 5, 4, 3, 2, 1 ), loaded.LastLogoutTime );
        Assert.Equal( new List<DateTime> { new DateTime( 2026, 1, 1 ) }, loaded.LoginTimeList );
        Assert.Equal( new List<string> { "ArdorCar01" }, loaded.ArdorCarList );
        Assert.True( loaded.CouponUseage["CITY2020"] );
        // EventProgress was never set here, yet the loaded info holds Event01.
        Assert.Contains( "Event01", loaded.EventProgress.Keys );
    }

    [Fact]
    public void DespawnedInstanceIsReusedByTheNextSpawn()
    {
        Load( "Intro" );
        SpawnManager spawn = SingletonMonoBehaviour<SpawnManager>.Instance;
        Transform parent = SceneObjects.Create( "Pool" ).transform;
        Transform first = spawn.Spawn( "UI", "UICoinLabel", DirectoryPath.Prefabs_UI, parent );
        spawn.DeSpawn( "UI", first );
        Assert.False( first.gameObject.activeSelf );
        Transform second = spawn.Spawn( "UI", "UICoinLabel", DirectoryPath.Prefabs_UI, parent );
        // The despawned, inactive instance comes back as the next spawn and is active again; a
        // third spawn, while that one is in use, makes a new instance.
        Assert.Same( first, second );
        Assert.True( second.gameObject.activeSelf );
        Assert.NotSame( first, spawn.Spawn( "UI", "UICoinLabel", DirectoryPath.Prefabs_UI, parent ) );
    }
}
