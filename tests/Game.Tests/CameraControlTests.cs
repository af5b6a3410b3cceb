/*
 * Drives the CameraControl scene through keys and axes and checks the rig's two cameras, its zoom
 * limits, the target's movement and the quarter-turn yaw. Each test loads the scene, which runs
 * one frame, sets the input device, then advances one step (Key) or whole seconds (Frames) before
 * reading the rig's cameras and transforms.
 */
using UnityEngine;
using Xunit;

public class CameraControlTests : GameTest
{
    static CameraControl Rig { get { return Find<CameraControl>(); } }

    [Fact]
    public void TabSwitchesTheCameras()
    {
        Load( "CameraControl" );
        // The main camera starts enabled, and each Tab press swaps which of the two cameras is on.
        Assert.True( Rig.mainCamera.enabled );
        Key( "tab" );
        Assert.False( Rig.mainCamera.enabled );
        Assert.True( Rig.secondCamera.enabled );
        Key( "tab" );
        Assert.True( Rig.mainCamera.enabled );
        Assert.False( Rig.secondCamera.enabled );
    }

    [Fact]
    public void TheWheelZoomsEachFrameWithinItsLimits()
    {
        Load( "CameraControl" );
        Input.Device.SetAxis( "Mouse ScrollWheel", 0.1f );
        Stubs.Engine.Step();
        Stubs.Engine.Step();
        // Two steps at +0.1 leave the orthographic size at 14 but the field of view at 15 − 2/3,
        // so the two zoom at different rates; two more seconds pin both at the lower limit 5, and
        // −0.1 for two seconds pins both at 15.
        Assert.Equal( 14f, Rig.mainCamera.orthographicSize, 3 );
        Assert.Equal( 15f - 2f / 3f, Rig.secondCamera.fieldOfView, 3 );
        Frames( 2 );
        Assert.Equal( 5f, Rig.mainCamera.orthographicSize );
        Assert.Equal( 5f, Rig.secondCamera.fieldOfView );
        Input.Device.SetAxis( "Mouse ScrollWheel", -0.1f );
        Frames( 2 );
        Assert.Equal( 15f, Rig.mainCamera.orthographicSize );
        Assert.Equal( 15f, Rig.secondCamera.fieldOfView );
    }

    [Fact]
    public void TheAxesMoveTheTargetAlongTheViewForEachQuarterAndShiftSprints()
    {
        Load( "CameraControl" );
        Input.Device.SetAxis( "Vertical", 1f );
        // At yaw 0, a full Vertical axis for one second moves the target 10 units along −z; each ]
        // press turns that step a quarter, giving −x, then +z, then +x.
        Vector3[] forward = { new Vector3( 0f, 0f, -10f ), new Vector3( -10f, 0f, 0f ), new Vector3( 0f, 0f, 10f ), new Vector3( 10f, 0f, 0f ) };
        foreach( Vector3 step in forward )
        {
            Vector3 start = Rig.targetObjectTransform.position;
            Frames( 1 );
            // Compared as text, so only the printed precision of the vectors counts.
            Assert.Equal( ( start + step ).ToString(), Rig.targetObjectTransform.position.ToString() );
            Key( "]" );
        }
        // After four quarter turns the yaw is back at 0, and the main camera sits 10 up and 10
        // back from the target.
        Assert.Equal( Rig.targetObjectTransform.position + new Vector3( 0f, 10f, -10f ), Rig.mainCameraTransform.position );

        Input.Device.SetAxis( "Vertical", 0f );
        Input.Device.SetAxis( "Horizontal", 1f );
        Input.Device.KeyDown( "LeftShift" );
        Vector3 before = Rig.targetObjectTransform.position;
        Frames( 1 );
        // With Shift held, one second of Horizontal moves 20 units; after release the next second
        // adds only 10, for −30 in all.
        Assert.Equal( ( before + new Vector3( -20f, 0f, 0f ) ).ToString(), Rig.targetObjectTransform.position.ToString() );
        Input.Device.KeyUp( "LeftShift" );
        Frames( 1 );
        Assert.Equal( ( before + new Vector3( -30f, 0f, 0f ) ).ToString(), Rig.targetObjectTransform.position.ToString() );
    }

    [Fact]
    public void SpaceRecentresAndOneJumpsToTheLocation()
    {
        Load( "CameraControl" );
        Key( "]" );
        Input.Device.SetAxis( "Vertical", 1f );
        Frames( 1 );
        Input.Device.SetAxis( "Vertical", 0f );
        Key( "space" );
        // Space puts the target back at the origin and the yaw back at 0, even after a turn and a
        // move.
        Assert.Equal( Vector3.zero, Rig.targetObjectTransform.position );
        Assert.Equal( 0f, Rig.mainCameraTransform.eulerAngles.y );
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
        Key( "]" );
        // A fourth ] from 270 wraps to 0 rather than reaching 360.
        Assert.Equal( 0f, Rig.mainCameraTransform.eulerAngles.y );

        // A yaw of 90 as the engine reads it back, a little off.
        Rig.mainCameraTransform.eulerAngles = new Vector3( 0f, 89.99999f, 0f );
        Key( "]" );
        // Adding a quarter to 89.99999 would read 179.99999; the exact 180 shows that the turn
        // snaps to the next quarter.
        Assert.Equal( 180f, Rig.mainCameraTransform.eulerAngles.y );
    }
}
