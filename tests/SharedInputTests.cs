/*
 * Checks the shared input layer on the VR test scene: keyboard keys standing in for the hand
 * buttons, controllers connected through HvrApi taking over from the keys, key and pad axes, the
 * left pad mapped to the direction buttons, the mouse ray on the head, the cursor, and the script
 * runner in Program.Main. Most tests hold or release an input for one frame and then read the
 * down, press and up state for that frame.
 */
using System;
using System.IO;
using System.Linq;
using HVRCORE;
using UnityEngine;
using Xunit;
using Button = VRHandInput.Button;

public class SharedInputTests : GameTest
{
    [Fact]
    public void HandAnswersFromKeysThenFromTheController()
    {
        Load<VRScene>("VR").rig.head.GetComponent<FlyFighting.MouseCamera>().enabled = false; // Menu would leave the scene
        Frames();
        var right = VRHandInput.rightHand;
        Assert.Equal(VRRigIdentify.Tag.LeftHand, VRHandInput.leftHand.handType);
        var keys = new[] { (KeyCode.E, Button.Action), (KeyCode.F, Button.Action2), (KeyCode.W, Button.Up), (KeyCode.A, Button.Left),
            (KeyCode.S, Button.Down), (KeyCode.D, Button.Right), (KeyCode.Q, Button.Menu), (KeyCode.Alpha1, Button.One), (KeyCode.Alpha2, Button.Two) };
        // For each key: the first frame gives down and pressed, the second gives pressed only, and
        // the frame after release gives up.
        foreach (var (key, button) in keys)
        {
            Input.Press(key);
            Frames();
            // The key name is the failure message, so a failing assertion names the key.
            Assert.True(right.GetKeyDown(button) && right.GetKeyPress(button) && VRHandInput.IsKeyDown(button), key.ToString());
            // Button.None never reads as down.
            Assert.False(right.GetKeyDown(Button.None));
            Frames();
            Assert.False(right.GetKeyDown(button));
            Assert.True(VRHandInput.IsKeyPressed(button));
            Input.Release(key);
            Frames();
            Assert.True(right.GetKeyUp(button) && VRHandInput.IsKeyUp(button));
            Assert.False(right.GetKeyPress(button));
        }

        // The right hand takes the second valid index, the left the third; keys are then ignored.
        var rightPad = HvrApi.Connect(1);
        var leftPad = HvrApi.Connect(2);
        // The left pad's Back button acts as Menu on the left hand only.
        leftPad.Press(ButtonType.Back);
        Input.Press(KeyCode.E);
        Frames();
        // Once pads are connected, holding E no longer presses Action on the right hand.
        Assert.False(right.GetKeyPress(Button.Action));
        Assert.True(VRHandInput.leftHand.GetKeyDown(Button.Menu));
        Assert.False(right.GetKeyDown(Button.Menu));
        rightPad.Press(ButtonType.Trigger);
        Frames();
        Assert.True(right.isActionKeyDown);
        rightPad.Release(ButtonType.Trigger);
        Frames();
        Assert.True(right.isActionKeyUp && !right.isActionKeyPress);
        rightPad.touch = new Vector2(0.2f, -0.9f);
        // No frame runs before the check, so the axis is read from the pad as soon as touch is
        // set.
        Assert.Equal(new Vector2(0.2f, -0.9f), right.axis);

        // With the mapping off, the pad's direction picks which direction TouchpadTouch answers.
        rightPad.Press(ButtonType.TouchpadTouch);
        Frames();
        // (0.2, -0.9) points mostly down, so only Down answers.
        Assert.True(right.GetKeyDown(Button.Down) && right.GetKeyPress(Button.Down));
        Assert.False(right.GetKeyPress(Button.Up) || right.GetKeyPress(Button.Left) || right.GetKeyPress(Button.Right));
    }

    [Fact]
    public void KeyAxisIsNormalisedAndOppositeKeysCancel()
    {
        Load<VRScene>("VR");
        // W with A gives (-1, 1), scaled to length 1 as about (-0.7071, 0.7071).
        Input.Press(KeyCode.W);
        Input.Press(KeyCode.A);
        Frames();
        var axis = VRHandInput.rightHand.axis;
        Assert.Equal(-0.7071f, axis.x, 3);
        Assert.Equal(0.7071f, axis.y, 3);
        // Adding D cancels A, leaving W alone, straight up.
        Input.Press(KeyCode.D);
        Frames();
        Assert.Equal(Vector2.up, VRHandInput.rightHand.axis);
    }

    [Fact]
    public void LeftStickMapsToDirectionKeysForOneFrameEach()
    {
        Load<VRScene>("VR"); // the scene maps the left hand's pad to the direction keys
        var pad = HvrApi.Connect(2);
        var left = VRHandInput.leftHand;
        pad.touch = new Vector2(0, 1);
        Frames();
        // Touching up gives Up down for one frame and pressed from the next frame on.
        Assert.True(left.GetKeyDown(Button.Up) && !left.GetKeyPress(Button.Up));
        Frames();
        Assert.True(left.GetKeyPress(Button.Up) && !left.GetKeyDown(Button.Up));
        // At exactly 45 degrees the test expects Right, and Up to read as released.
        pad.touch = new Vector2(0.5f, 0.5f);
        Frames();
        Assert.True(left.GetKeyUp(Button.Up) && left.GetKeyDown(Button.Right));
        // A small touch of (0.1, 0.1) selects no direction, so Right is up for one frame and then
        // neither up nor pressed.
        pad.touch = new Vector2(0.1f, 0.1f);
        Frames();
        Assert.True(left.GetKeyUp(Button.Right));
        Frames();
        Assert.False(left.GetKeyUp(Button.Right) || left.GetKeyPress(Button.Right));
    }

    [Fact]
    public void MouseRayOnTheHeadClicksWhatTheMouseTurnsItToOncePerPress()
    {
        var scene = Load<VRScene>("VR");
        var input = scene.rig.head.GetComponent<MouseVRRayInput>();
        Input.Press(KeyCode.Mouse0);
        Frames();
        Assert.True(input.isActionKeyDown && input.isActionKeyPress);
        // While the button is held the mouse input reports itself not available.
        Assert.False(input.available);
        // Holding for ten frames still counts one click.
        Frames(10);
        Assert.Equal(1, scene.clicks);
        Input.Release(KeyCode.Mouse0);
        Frames();
        Assert.True(input.isActionKeyUp && !input.isActionKeyPress);

        Input.SetAxis("Mouse X", 1);
        // One unit of Mouse X per frame for 30 frames turns the head 30 degrees.
        Frames(30);
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(30f, scene.rig.head.transform.localEulerAngles.y, 3);
        Input.Press(KeyCode.Mouse0);
        Frames(10);
        // The turned ray no longer hits the clickable object, so a new press adds no click.
        Assert.Equal(1, scene.clicks);
    }

    [Fact]
    public void EveryBuiltInScriptRunsToItsEndAndAMissingObjectIsSaid()
    {
        foreach (var name in Scenes.All.Keys)
            for (int run = 0; run < 2; run++)
            {
                Engine.Reset();
                // Each built-in scene script is run twice on a fresh engine and must exit with 0.
                Assert.Equal(0, Program.Main(new[] { name }));
            }

        var script = Path.GetTempFileName();
        // Both aim and turn name a missing object, so the runner should report it twice and still
        // finish.
        File.WriteAllText(script, "aim Nobody Head\nturn Nobody 0 90 0\nwait 0.1\n");
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Engine.Reset();
        try
        {
            Assert.Equal(0, Program.Main(new[] { "VR", script }));
        }
        finally
        {
            // Console output and the temp file are restored and removed even if the assertion
            // fails.
            Console.SetOut(console);
            File.Delete(script);
        }
        Assert.Equal(2, output.ToString().Split('\n').Count(l => l.Trim() == "no object Nobody"));
        Assert.Contains("scene VR |", output.ToString());
    }

    [Fact]
    public void CursorFollowsTheRayAndTheActionKeyClicksOncePerPress()
    {
        var scene = Load<VRScene>("VR");
        var cursor = scene.rig.cursor.GetComponent<VRDefaultCursor>();
        var line = (LineRenderer)cursor.rayRenderer;
        Frames();
        var hand = scene.rig.rightHand.transform;
        // The ray from the hand hits at z 2.95; the icon faces back toward the hand and is scaled
        // to 0.05 of the 2.75 distance.
        Assert.Equal(new Vector3(0.2f, 1.3f, 2.95f), cursor.iconTransform.position);
        Assert.Equal(Vector3.back, cursor.iconTransform.forward);
        Assert.Equal(0.05f * (2.95f - 0.2f), cursor.iconTransform.localScale.x, 3);
        // The line's end point is in the hand's local space, 2.75 units ahead.
        Assert.Equal(new Vector3(0, 0, 2.75f), line.GetPosition(1));

        Input.Press(KeyCode.E);
        Frames(30);
        // Holding for 30 frames is one click, shown by the pressed colour and a darker red on the
        // line.
        Assert.Equal(1, scene.clicks);
        Assert.Equal(cursor.pressedColor, cursor.icon.canvasRenderer.GetColor());
        Assert.True(line.material.GetColor("_Color").r < 0.5f);
        Input.Release(KeyCode.E);
        // After release the icon returns to its normal colour, and a new press makes a second
        // click.
        Frames(60);
        Assert.Equal(cursor.normalColor, cursor.icon.canvasRenderer.GetColor());
        Input.Press(KeyCode.E);
        Frames();
        Assert.Equal(2, scene.clicks);

        // Facing away hits nothing: the icon is clear, the line runs its full 10 units, and no
        // click is counted.
        hand.LookAt(new Vector3(0, 1.3f, -3));
        Frames(30);
        Assert.Equal(Color.clear, cursor.icon.canvasRenderer.GetColor());
        Assert.Equal(new Vector3(0, 0, 10), line.GetPosition(1));
        Assert.Equal(2, scene.clicks);
    }
}
