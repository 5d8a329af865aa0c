/*
 * Poses a fighter model for a thumbnail snapshot and places it relative to the edges of the
 * rendering camera's view. PreApplyConfig runs before any frame waits: it either starts blinking
 * or sets whether the blink controller stays enabled, then plays the named animation. ApplyConfig
 * runs just before rendering: in play mode it moves the object by the stored edge offsets, and it
 * can hide both weapon anchors. GenerateAnchors turns a world position into those offsets and
 * UpdateAnchors turns them back, both through GetWorldPositionOnPlane. SetPositions and Configure
 * copy the local transform to and from the inherited position, rotation and scale fields, and only
 * when useCustomAnchors is set.
 */
using System;
using UnityEngine;

[Serializable]
public class FighterThumbnailConfig :
    DefaultThumbnailConfig
{
    public string animationName;
    public bool doBlink;
    public bool useDiskCache;
    public bool    useCustomAnchors;
    public AnchorSides anchorSides;
    public AnchorTopBottom anchorTopBottom;
    /// <summary>
    /// Offset in world units from the chosen view edge: x for the left or right side, y for the top
    /// or bottom. GenerateAnchors writes it and UpdateAnchors reads it.
    /// </summary>
    public Vector2 anchors;
    public bool showWeapon = true;

    public override void PreApplyConfig(GameObject _gameObject, Camera _camera)
    {
        base.PreApplyConfig(_gameObject, _camera);

        BlinkController blinkController = _gameObject.GetComponent<BlinkController>();
        if (blinkController != null)
        {
            if (doBlink)
            {
                blinkController.StartBlinking();
            }
            else
            {
                // When not blinking, the controller stays enabled only if its
                // setStartPositionInThumbnails flag is true.
                blinkController.enabled = blinkController.setStartPositionInThumbnails;
            }
        }

        Animator animator = _gameObject.GetComponent<Animator>();

        // Play is skipped when there is no Animator or no controller assigned to it.
        if (animator != null && animator.runtimeAnimatorController != null)
        {
            animator.Play(animationName);
        }
    }

    public override void ApplyConfig(GameObject gameObject, Camera camera)
    {
        base.ApplyConfig(gameObject, camera);

        // Edge offsets are applied only in play mode. Outside play mode the object keeps the
        // transform set by the base config.
        if (Application.isPlaying)
        {
            UpdateAnchors(gameObject.transform);
        }

        if (!showWeapon)
        {
            FighterEquipment fighterEquipment =
                gameObject.GetComponent<FighterEquipment>();
            if (fighterEquipment != null)
            {
                // Hiding deactivates the anchor objects of both the left and right weapon slots.
                Transform anchor = fighterEquipment.GetItemAnchor(SlotType.LeftWeapon);
                anchor.gameObject.SetActive(false);

                anchor = fighterEquipment.GetItemAnchor(SlotType.RightWeapon);
                anchor.gameObject.SetActive(false);
            }
        }
    }

    private void UpdateAnchors(Transform transform)
    {
        if (useCustomAnchors)
        {
            Vector2 p;
            Vector3 pos;

            // Only x is changed here, and y and z are kept. For example, with LEFT, if the
            // viewport point (0, 0.5) projects to x = -3 and anchors.x is 0.5, the object's x
            // becomes -2.5.
            switch (anchorSides)
            {
                case AnchorSides.LEFT:
                    p = new Vector2(0f, 0.5f);
                    var x = GetWorldPositionOnPlane(p, transform.position.z);
                    pos = transform.position;
                    pos.x = x.x + anchors.x;
                    transform.position = pos;

                    break;
                case AnchorSides.RIGHT:
                    p = new Vector2(1f, 0.5f);
                    var x1 = GetWorldPositionOnPlane(p, transform.position.z);
                    pos = transform.position;
                    pos.x = x1.x + anchors.x;
                    transform.position = pos;
                    break;
            }

            // The top/bottom case writes pos.y using anchors.y, matching how GenerateAnchors
            // stores it, and leaves the side case's x.
            switch (anchorTopBottom)
            {
                case AnchorTopBottom.TOP:
                    p = new Vector2(0.5f, 1f);
                    var x2 = GetWorldPositionOnPlane(p, transform.position.z);
                    pos = transform.position;
                    pos.y = x2.y + anchors.y;
                    transform.position = pos;
                    break;
                case AnchorTopBottom.BOTTOM:
                    p = new Vector2(0.5f, 0);
                    var x3 = GetWorldPositionOnPlane(p, transform.position.z);
                    pos = transform.position;
                    pos.y = x3.y + anchors.y;
                    transform.position = pos;
                    break;
            }
        }
    }

    /// <summary>
    /// Inverse of UpdateAnchors: each offset is the given position minus the projected edge point,
    /// so UpdateAnchors at the same z puts the object back at globalPosition. For example, with
    /// TOP, y = 2 and the top edge at y = 4 give anchors.y = -2.
    /// </summary>
    public void GenerateAnchors(Vector3 globalPosition)
    {
        if (!useCustomAnchors)
            return;
        Vector2 p;

        // An anchorSides value that matches neither case leaves anchors.x unchanged. The same
        // holds for anchorTopBottom and anchors.y.
        switch (anchorSides)
        {
            case AnchorSides.LEFT:
                p = new Vector2(0f, 0.5f);
                var x = GetWorldPositionOnPlane(p, globalPosition.z);
                anchors.x = globalPosition.x - x.x;

                break;
            case AnchorSides.RIGHT:
                p = new Vector2(1f, 0.5f);
                var x1 = GetWorldPositionOnPlane(p, globalPosition.z);
                anchors.x = globalPosition.x - x1.x;
                break;
        }

        switch (anchorTopBottom)
        {
            case AnchorTopBottom.TOP:
                p = new Vector2(0.5f, 1f);
                var x2 = GetWorldPositionOnPlane(p, globalPosition.z);
                anchors.y = globalPosition.y - x2.y;
                break;
            case AnchorTopBottom.BOTTOM:
                p = new Vector2(0.5f, 0);
                var x3 = GetWorldPositionOnPlane(p, globalPosition.z);
                anchors.y = globalPosition.y - x3.y;
                break;
        }
    }

    /// <summary>
    /// Takes a viewport point in the 0..1 range, casts a ray through it from ObjectRenderer's
    /// camera, and returns where the ray meets the forward-facing plane at depth z - 1. Returns the
    /// origin when there is no ObjectRenderer instance.
    /// </summary>
    private Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z = 0)
    {
        z--;

        if (ObjectRenderer.Instance == null)
            return Vector3.zero;

        Ray ray = ObjectRenderer.Instance.Cam.ViewportPointToRay(screenPosition);
        Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
        float distance;
        xy.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    /// <summary>
    /// Stores the current local transform into the config, with the rotation kept as Euler angles.
    /// Configure later writes it back.
    /// </summary>
    public void SetPositions(Transform transform)
    {
        if (!useCustomAnchors)
            return;
        position = transform.localPosition;
        rotation = transform.localRotation.eulerAngles;
        scale = transform.localScale;
    }

    public void Configure(Transform transform)
    {
        if (!useCustomAnchors)
            return;
        transform.localPosition = position;
        transform.localRotation = Quaternion.Euler(rotation);
        transform.localScale = scale;
    }
}
