/*
 * Steps motion components with StandIn.Frame and checks the transforms that result. CCameraFollow
 * is expected to tilt with the ball's height. CMoveManager throws a body, turns it and calls back
 * when it lands. AutoController, For2DRot and CCameraSetting are checked after ten frames of 0.1
 * s.
 */
using UnityEngine;
using Xunit;

/// <summary>The camera follow, the parabola move and the motion scripts.</summary>
public class MotionTests : SceneTest
{
    [Fact]
    public void TheCameraTiltsUpWhileTheBallRisesAndBackWhileItFalls()
    {
        var target = new GameObject("target");
        var cam = Add<CCameraFollow>("camera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.transform.rotation = Quaternion.Euler(20, 0, 0);
        var ball = new GameObject("ball").transform;
        cam.m_Football = ball;
        cam.m_Target = target;
        cam.m_RotSpeed = 30;
        cam.isRun = true;
        // One frame lets the camera start from its initial pose before the ball moves.
        Frames(1);
        // The ball climbs from 100 to 390 in 0.1 s frames. The pitch is expected to go from 20
        // into the 60–63 range, while the camera stays 10 units from the target.
        for (int i = 0; i < 30; i++) { ball.position = new Vector3(0, 100 + i * 10, 0); StandIn.Frame(0.1f); }
        Assert.InRange(cam.transform.eulerAngles.x, 60, 63);
        Assert.Equal(10, Vector3.Distance(cam.transform.position, target.transform.position), 3);
        // The ball falls from 250 down to 105, and the pitch is expected to come back into 12–15.
        for (int i = 0; i < 30; i++) { ball.position = new Vector3(0, 250 - i * 5, 0); StandIn.Frame(0.1f); }
        Assert.InRange(cam.transform.eulerAngles.x, 12, 15);
        // SetOffset restores pitch 20 and position (0,0,-10) at once.
        cam.SetOffset();
        Assert.Equal(20, cam.transform.eulerAngles.x, 3);
        Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);
    }

    [Fact]
    public void AThrownBodyFallsLandsOnTheGroundAndCallsBack()
    {
        var mover = Add<CMoveManager>();
        var ball = new GameObject("ball");
        ball.transform.position = new Vector3(0, 1, 0);
        bool landed = false;
        // After 50 frames of 0.02 s the body is expected above y 5. It should later land at y
        // 0.15, with x between 2 and 2.2 and z equal to -2 times x.
        mover.ParabolaMove(0, 1, 9.8f, -2, ball, () => landed = true);
        mover.TargetRot(0, 5, ball);
        Frames(50, 0.02f);
        Assert.True(ball.transform.position.y > 5);
        // Landing takes longer than the default wait, so the limit is raised to 200.
        Until(() => landed, 200);
        Assert.Equal(0.15f, ball.transform.position.y, 3);
        Assert.InRange(ball.transform.position.x, 2, 2.2f);
        Assert.Equal(-2 * ball.transform.position.x, ball.transform.position.z, 3);
        Assert.NotEqual(Quaternion.identity, ball.transform.rotation);
        // Both flags are expected to be cleared once the body has landed and turned.
        Assert.False(mover.isMove || mover.isRot);
    }

    [Fact]
    public void TheVehicleCirclesSwingsAndKeepsItsSmokeOnTheGround()
    {
        var ground = new GameObject("ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(100, 1, 100);
        // Center -1 and height 1 put the top of the box at y -0.5, where the smoke is expected to
        // settle.
        ground.center = new Vector3(0, -1, 0);
        var rig = new GameObject("rig").transform;
        var smoke = new GameObject("smoke").transform;
        smoke.position = new Vector3(10, 5, 0);
        var car = Add<AutoController>("car");
        car.transform.position = new Vector3(10, 0, 0);
        car.speed = 10;
        car.camRig = rig;
        car.smog = smoke;
        var plane = Add<For2DRot>("plane");
        var camera = Add<CCameraSetting>("camera");
        camera.gameObject.AddComponent<Camera>();
        camera.tag = "MainCamera";
        Frames(10, 0.1f);
        // CCameraSetting is expected to leave the main camera's aspect at 1.78.
        Assert.Equal(1.78f, Camera.main.aspect);
        // After one second at speed 10 the car stays on radius 10 around the origin, with a yaw
        // near 10 and a pitch near 13.5 degrees.
        Assert.Equal(10, car.transform.position.magnitude, 3);
        Assert.Equal(10, car.transform.eulerAngles.y, 1);
        Assert.Equal(13.5f, car.transform.eulerAngles.x, 1);
        Assert.Equal(car.transform.position, rig.position);
        Assert.Equal(-0.5f, smoke.position.y, 3);
        // 350.5 is -9.5 degrees wrapped into the 0–360 range.
        Assert.Equal(350.5f, plane.transform.eulerAngles.x, 1);
    }
}
