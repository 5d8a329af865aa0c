using UnityEngine;

public class ChangeAnimationSpeed : MonoBehaviour
{
    Animation anim;

    //This float allows normal values between 0 and 1
    //For reference:- 0 stops the animation
    // 1 is the normal 100% speed of this animation.
    [Tooltip("Normal values between 0 (stop) and 1.")]
    public float Speed = 0.25f;

    void Start()
    {
        anim = GetComponentInChildren<Animation>();
        if (anim == null)
        {
            return;
        }
    }

    /// <summary>
    /// Reapplied every frame so Inspector edits to Speed take effect at once; only the default clip
    /// is changed.
    /// </summary>
    void Update()
    {
        if (anim != null)
        {
            anim[anim.clip.name].speed = Speed;
        }
    }
}
