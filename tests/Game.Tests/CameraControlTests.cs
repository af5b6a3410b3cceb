using UnityEngine;
using Xunit;

public class CameraControlTests : GameTest
{
    static CameraControl Rig { get { return Find<CameraControl>(); } }

    static void Key( string name )
    {
        Input.Device.Key( name );
        Stubs.Engine.Step();
    }

    [Fact]
    public void TabSwitchesCamerasAndTheWheelZoomsWithinItsLimits()
    {
        Load( "CameraControl" );
        Assert.True( Rig.mainCamera.enabled );
        Key( "tab" );
        Assert.False( Rig.mainCamera.enabled );
        Assert.True( Rig.secondCamera.enabled );
        Key( "tab" );
        Assert.True( Rig.mainCamera.enabled );

        Input.Device.SetAxis( "Mouse ScrollWheel", 0.1f );
        Stubs.Engine.Step();
        Assert.Equal( 14.5f, Rig.mainCamera.orthographicSize, 3 );
        for( int i = 0; i < 40; i++ )
        {
            Input.Device.SetAxis( "Mouse ScrollWheel", 0.1f );
            Stubs.Engine.Step();
        }
        Assert.Equal( 5f, Rig.mainCamera.orthographicSize );
        Assert.Equal( 5f, Rig.secondCamera.fieldOfView );
    }

    [Fact]
    public void AxesMoveTheTargetShiftSprintsAndSpaceRecentres()
    {
        Load( "CameraControl" );
        Input.Device.SetAxis( "Vertical", 1f );
        Frames( 1 );
        Assert.Equal( -10f, Rig.targetObjectTransform.position.z, 1 );
        Assert.Equal( new Vector3( 0f, 10f, -20f ), Rig.mainCameraTransform.position );

        Input.Device.KeyDown( "LeftShift" );
        Frames( 1 );
        Assert.Equal( -30f, Rig.targetObjectTransform.position.z, 1 );
        Input.Device.KeyUp( "LeftShift" );
        Frames( 1 );
        Assert.Equal( -40f, Rig.targetObjectTransform.position.z, 1 );

        Input.Device.SetAxis( "Vertical", 0f );
        Key( "space" );
        Assert.Equal( Vector3.zero, Rig.targetObjectTransform.position );
        Key( "1" );
        Assert.Equal( new Vector3( 50f, 0f, 50f ), Rig.targetObjectTransform.position );
    }

    [Fact]
    public void BracketsTurnTheViewInQuarterTurns()
    {
        Load( "CameraControl" );
        Key( "]" );
        Assert.Equal( 90f, Rig.mainCameraTransform.eulerAngles.y );
        Key( "]" );
        Assert.Equal( 180f, Rig.mainCameraTransform.eulerAngles.y );
        Key( "[" );
        Assert.Equal( 90f, Rig.mainCameraTransform.eulerAngles.y );
        Key( "[" );
        Key( "[" );
        Assert.Equal( 270f, Rig.mainCameraTransform.eulerAngles.y );
    }
}
