/*
 * Places a cursor icon at the ray's hit point, drives a ray line from a VRRayController, and fades
 * both colours. Callers call SetCursorRay and then SetCursorStartDest during the frame, and each
 * call raises a flag. LateUpdate reads those flags to choose the pressed, normal or clear colour,
 * then resets them. A frame without these calls therefore fades the ray and icon out. The icon
 * fades through Graphic.CrossFadeColor, and the ray colour is eased on its material in
 * UpdateRayColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class VRDefaultCursor : VRCursor
{
    public Graphic icon;
    public Transform iconTransform;
    public Renderer rayRenderer;
    public Transform rayTransform;
    public bool hide;
    public float fadeDuration = 0.2f;
    public Color normalColor = Color.white, pressedColor = new Color(Color.cyan.r * .9f, Color.cyan.g * .9f, Color.cyan.b * .9f);
    Color hideColor = Color.clear;
    /// <summary>
    /// Starting at white times two differs from the default colours, so the first LateUpdate
    /// assignment starts a crossfade.
    /// </summary>
    Color mTargetIconColor = Color.white*2f;
    public Color targetIconColor
    {
        get
        {
            return mTargetIconColor;
        }
        set
        {
            // A new fade starts only when the target changes, so assigning it every frame does not
            // restart the fade.
            if (mTargetIconColor != value)
            {
                mTargetIconColor = value;
                icon.CrossFadeColor(mTargetIconColor,fadeDuration,true,true,true);
            }
        }
    }
    

    /// <summary>
    /// Zero here means "not captured yet" for both fields.
    /// </summary>
    Vector3 mInitIconScale = Vector3.zero;
    Vector3 mDefaultLineLength = Vector3.zero;
    bool mHasRay, mHasCursor;
    VRRayController targetRay;
    int mMaterialColorId;
    Color mTargetRayColor;
    public Color targetRayColor
    {
        get
        {
            return mTargetRayColor;
        }
        set
        {
            if (mTargetRayColor != value)
            {
                // The setter only stores the value. UpdateRayColor applies it to the material each
                // LateUpdate.
                mTargetRayColor = value;
            }
        }
    }

    public void Awake()
    {
        if (!rayTransform)
        {
            // With no rayTransform set, the ray follows this object's own transform.
            rayTransform = transform;
        }
    }
    public override void SetCursorRay(VRRayController ray)
    {
        targetRay = ray;
        if (rayTransform && targetRay)
        {
            rayTransform.SetPositionAndRotation(targetRay.transform.position,targetRay.transform.rotation);
            var line = rayRenderer as LineRenderer;
            // The line's authored end point is captured once as the full length. Each new ray
            // resets the end to it, so the line shows full length until SetCursorStartDest moves
            // it to a hit.
            if(mDefaultLineLength==Vector3.zero && line)
                mDefaultLineLength = line.GetPosition(line.positionCount-1);
            if(line)
                line.SetPosition(line.positionCount-1, mDefaultLineLength);
        }
        mHasRay = true;
    }

    public override void SetCursorStartDest(Vector3 start, Vector3 dest, Vector3 normal)
    {
        if (iconTransform != null)
        {
            iconTransform.position = dest;
            iconTransform.forward=normal;
            if (mInitIconScale == Vector3.zero)
                mInitIconScale = iconTransform.localScale;
            // Scaling by distance keeps the icon's apparent size steady. An authored scale of
            // (1,1,1) with the hit 3 units away becomes (3,3,3).
            iconTransform.localScale = Vector3.Distance(start, dest) * mInitIconScale;
        }
        if (rayTransform && targetRay)
        {
            var line = rayRenderer as LineRenderer;
            if(line)
                line.SetPosition(line.positionCount-1,line.transform.InverseTransformPoint(dest));
        }
        mHasCursor = true;
    }

    void LateUpdate()
    {
        if (rayTransform && targetRay)
        {
            rayTransform.SetPositionAndRotation(targetRay.transform.position,targetRay.transform.rotation);
        }
        // The pressed colour applies while the ray's input reports the action key held.
        Color targetColor = targetRay && targetRay.input && targetRay.input.isActionKeyPress ? pressedColor : normalColor;
        if (!hide && mHasRay)
            targetRayColor = targetColor;
        else
            targetRayColor = hideColor;
        // The icon shows only when both a ray and a hit were reported this frame.
        if (!hide && mHasCursor && mHasRay)
            targetIconColor = targetColor;
        else
            targetIconColor = hideColor;
        UpdateRayColor();
        // The flags are cleared so the next frame needs fresh calls to stay visible.
        mHasRay = false;
        mHasCursor = false;
    }

    void UpdateRayColor()
    {
        if (rayRenderer)
        {
            var mat = rayRenderer.material;
            if (mat)
            {
                // On the first pass the cached id is not a property of the material, so _TintColor
                // is looked up and then _Color. The colour is applied only from the next frame,
                // once the id matches.
                if (!mat.HasProperty(mMaterialColorId))
                {
                    mMaterialColorId = Shader.PropertyToID("_TintColor");
                    if (!mat.HasProperty(mMaterialColorId))
                        mMaterialColorId = Shader.PropertyToID("_Color");
                }
                else
                {
                    // Easing with t = unscaledDeltaTime × 4 ignores timeScale. At 60 fps t is
                    // about 0.067, which closes roughly 6.7% of the gap each frame.
                    mat.SetColor(mMaterialColorId, Color.Lerp(mat.GetColor(mMaterialColorId), targetRayColor, Time.unscaledDeltaTime * 4f));
                }
            }
        }
    }
}
