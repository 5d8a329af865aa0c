/*
 * Raises OnComplete when AnimationCompleted runs; the null check makes it do nothing without
 * subscribers.
 */
using UnityEngine;

public class StatueAnimNotification : MonoBehaviour
{

    // Event Handler
    public delegate void OnAnimationComplete();
    public event OnAnimationComplete OnComplete;

    void AnimationCompleted()
    {

        if (OnComplete != null)
        {
            OnComplete();
        }

    }






}
