using UnityEngine;

/// <summary>
/// Fires the Animator's "attack" trigger on every left click.
/// </summary>
public class tariltester : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0)) {
            GetComponent<Animator>().SetTrigger("attack");
        }
    }
}
