/*
 * Shows a skill's sprite above a fighter's head while an action runs, with an optional particle
 * effect spawned at the fighter and parented to it. Initialize must run first: it sets the sprite,
 * places the icon, spawns the particles and chooses how removal happens. Removal comes from either
 * the action's finish event or a fixed timer. Update turns the icon toward the camera every frame.
 */
using UnityEngine;
using System.Collections;

public class ActionWorldIcon : MonoBehaviour
{
    public SpriteRenderer icon;
    public float yOffset = 0.5f;
    public float scale = 0.5f;
    public ParticleSystem actionParticles;
    /// <summary>
    /// Zero keeps the icon until the action raises OnActionFinishes; any other value removes it
    /// that many seconds after Initialize.
    /// </summary>
    public float timeToRemove;
    private Transform cameraTransform;
    private ParticleSystem instancedParticles;
    private ActionController action;

    public void Initialize(SkillScriptableObject _skill, ActionController _action)
    {
        SetIcon(_skill.spriteIcon);
        Place(_action.Executer);
        Effects(_action.Executer);
        action = _action;
        if (timeToRemove == 0f)
        {
            action.OnActionFinishes += HandleOnSkillFinishes;
        }
        else
        {
            StartCoroutine(DelayedDisabled(timeToRemove));
        }

    cameraTransform = Camera.main.transform;
    transform.localScale = Vector3.one * scale;
    }

    private void Place(AbstractFighter _fighter)
    {
        transform.SetParent(_fighter.GetHead(), false);
        transform.localPosition = Vector3.zero;
        // The offset is added in world space after the local reset, so the icon sits yOffset
        // straight above the head however the head is rotated or scaled.
        transform.position += Vector3.up * yOffset;
    }

    private void SetIcon(Sprite _newIcon)
    {
        icon.sprite = _newIcon;
    }

    private void Effects(AbstractFighter _fighter)
    {
        Vector3 pos = _fighter.MyTransform.position;
        if (actionParticles != null)
        {
             instancedParticles = Instantiate(actionParticles, pos, Quaternion.identity);
            instancedParticles.transform.parent = _fighter.MyTransform;
            instancedParticles.transform.forward = Vector3.up;
        }
    }

    private IEnumerator DelayedDisabled(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        HandleOnSkillFinishes(action);
        
    }

    private void HandleOnSkillFinishes (ActionController _action)
    {
        // On the timed path no handler was ever added; removing an absent handler from an event
        // does nothing.
        _action.OnActionFinishes -= HandleOnSkillFinishes;
        if (instancedParticles != null)
        {
            Destroy(instancedParticles.gameObject);
        }
        Destroy(gameObject);

    }

    void Update()
    {
        // Pointing forward opposite to the camera's view direction keeps the sprite facing the
        // camera.
        transform.forward =  -cameraTransform.forward;
    }

}
