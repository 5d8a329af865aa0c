/*
 * Disables the Cloth on Awake and uses Invoke to re-enable it 0.1 seconds later.
 */
using UnityEngine;

public class HeroCape : MonoBehaviour
{
    public Cloth cape;

    private void Awake()
    {
        this.cape.enabled = false;
        base.Invoke("ActivateCape", 0.1f);
    }

    public void ActivateCape()
    {
        this.cape.enabled = true;
    }
}
