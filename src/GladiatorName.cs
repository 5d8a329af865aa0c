/*
 * A TextMesh name label attached at a fighter's head point. Each frame it faces the main camera's
 * direction, and it hides itself when the fighter is killed. Initialize must run before the first
 * Update, because it caches the camera transform and the fighter.
 */
using UnityEngine;

public class GladiatorName : MonoBehaviour
{
    private AbstractFighter fighter;
    public Vector3 offsetFromHead = Vector3.zero;

    private Transform cachedCamera;

    private void OnDisable()
    {
        this.fighter.MyLifeModule.OnKill -= HandleOnKill;
    }

    private void Update()
    {
        // Copying the camera's forward keeps the text parallel to the view plane instead of
        // pointing it at the camera.
        transform.forward = cachedCamera.forward;
    }

    public void Initialize(AbstractFighter _fighter)
    {
        this.fighter = _fighter;
        this.fighter.MyLifeModule.OnKill += HandleOnKill;

        transform.SetParent(_fighter.MyTransform, false);
        transform.localPosition = fighter.GetHeadPoint(true) + offsetFromHead;

        cachedCamera = UnityEngine.Camera.main.transform;

        SetName(_fighter.GetFighterName());
    }

    private void HandleOnKill(GameObject _who)
    {
        // The handler unsubscribes before hiding. OnDisable then removes it again, which does
        // nothing.
        fighter.MyLifeModule.OnKill -= HandleOnKill;
        this.gameObject.SetActive(false);
    }

    private void SetName(string _name)
    {
        this.GetComponent<TextMesh>().text = _name;
    }
}
