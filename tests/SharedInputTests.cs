using HVRCORE;
using UnityEngine;
using Xunit;
using Button = VRHandInput.Button;

public class SharedInputTests : GameTest
{
    [Fact]
    public void HandAnswersFromKeysThenFromTheController()
    {
        Load<VRScene>("VR");
        Frames();
        var right = VRHandInput.rightHand;
        Assert.Equal(VRRigIdentify.Tag.LeftHand, VRHandInput.leftHand.handType);
        var keys = new[] { (KeyCode.E, Button.Action), (KeyCode.F, Button.Action2), (KeyCode.W, Button.Up), (KeyCode.A, Button.Left),
            (KeyCode.S, Button.Down), (KeyCode.D, Button.Right), (KeyCode.Q, Button.Menu), (KeyCode.Alpha1, Button.One), (KeyCode.Alpha2, Button.Two) };
        foreach (var (key, button) in keys)
        {
            Input.Press(key);
            Frames();
            Assert.True(right.GetKeyDown(button) && right.GetKeyPress(button) && VRHandInput.IsKeyDown(button), key.ToString());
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
        leftPad.Press(ButtonType.Back);
        Input.Press(KeyCode.E);
        Frames();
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
        Assert.Equal(new Vector2(0.2f, -0.9f), right.axis);
    }

    [Fact]
    public void KeyAxisIsNormalisedAndOppositeKeysCancel()
    {
        Load<VRScene>("VR");
        Input.Press(KeyCode.W);
        Input.Press(KeyCode.A);
        Frames();
        var axis = VRHandInput.rightHand.axis;
        Assert.Equal(-0.7071f, axis.x, 3);
        Assert.Equal(0.7071f, axis.y, 3);
        Input.Press(KeyCode.D);
        Frames();
        Assert.Equal(Vector2.up, VRHandInput.rightHand.axis);
    }

    [Fact]
    public void StickMapsToDirectionKeysForOneFrameEach()
    {
        Load<VRScene>("VR");
        var pad = HvrApi.Connect(1);
        var right = VRHandInput.rightHand;
        right.mapAxisToDirectionKeys = true;
        pad.touch = new Vector2(0, 1);
        Frames();
        Assert.True(right.GetKeyDown(Button.Up) && !right.GetKeyPress(Button.Up));
        Frames();
        Assert.True(right.GetKeyPress(Button.Up) && !right.GetKeyDown(Button.Up));
        pad.touch = new Vector2(0.5f, 0.5f);
        Frames();
        Assert.True(right.GetKeyUp(Button.Up) && right.GetKeyDown(Button.Right));
        pad.touch = new Vector2(0.1f, 0.1f);
        Frames();
        Assert.True(right.GetKeyUp(Button.Right));
        Frames();
        Assert.False(right.GetKeyUp(Button.Right) || right.GetKeyPress(Button.Right));
    }

    [Fact]
    public void MouseRayInputUsesTheLeftButton()
    {
        var input = new GameObject("Mouse").AddComponent<MouseVRRayInput>();
        Input.Press(KeyCode.Mouse0);
        Frames();
        Assert.True(input.isActionKeyDown && input.isActionKeyPress);
        Assert.False(input.available);
        Input.Release(KeyCode.Mouse0);
        Frames();
        Assert.True(input.isActionKeyUp && !input.isActionKeyPress);
    }

    [Fact]
    public void CursorFollowsTheRayAndTheActionKeyClicksOncePerPress()
    {
        var scene = Load<VRScene>("VR");
        var cursor = scene.rig.cursor.GetComponent<VRDefaultCursor>();
        var line = (LineRenderer)cursor.rayRenderer;
        Frames();
        var hand = scene.rig.rightHand.transform;
        Assert.Equal(new Vector3(0.2f, 1.3f, 2.95f), cursor.iconTransform.position);
        Assert.Equal(Vector3.back, cursor.iconTransform.forward);
        Assert.Equal(0.05f * (2.95f - 0.2f), cursor.iconTransform.localScale.x, 3);
        Assert.Equal(new Vector3(0, 0, 2.75f), line.GetPosition(1));

        Input.Press(KeyCode.E);
        Frames(30);
        Assert.Equal(1, scene.clicks);
        Assert.Equal(cursor.pressedColor, cursor.icon.canvasRenderer.GetColor());
        Assert.True(line.material.GetColor("_Color").r < 0.5f);
        Input.Release(KeyCode.E);
        Frames(60);
        Assert.Equal(cursor.normalColor, cursor.icon.canvasRenderer.GetColor());
        Input.Press(KeyCode.E);
        Frames();
        Assert.Equal(2, scene.clicks);

        hand.LookAt(new Vector3(0, 1.3f, -3));
        Frames(30);
        Assert.Equal(Color.clear, cursor.icon.canvasRenderer.GetColor());
        Assert.Equal(new Vector3(0, 0, 10), line.GetPosition(1));
        Assert.Equal(2, scene.clicks);
    }
}
