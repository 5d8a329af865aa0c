/*
 * Represents a grid obstacle with a cost, a resource and a footprint size. Selecting it plays a
 * scale punch, plus a sound when its resource is wood.
 */
using UnityEngine;
using DG.Tweening;

public class CityObstacle : MonoBehaviour
{
    public GFFResourcesCollection cost;
    public GFFResourcesCollection resource;

    public int xSize = 1;
    public int ySize = 1;

    public AudioClip woodObstacleSelected = null;

    public string GetId()
    {
        // The id is the formatted position string, so obstacles that format to the same position
        // share an id.
        return transform.position.ToString();
    }

    public void SelectionAnimation()
    {
        // Completing any running tweens first makes the punch start from the resting scale, so
        // repeated selections do not drift the scale.
        transform.DOKill(true);
        transform.DOPunchScale(new Vector3(0.2f, 0.4f, 0.2f), 0.3f, 1, 1f);

        if (resource.type == ResourceTypes.WOOD)
        {
            SoundManager.Instance.Play2DSound(woodObstacleSelected, SoundManager.SoundMangerAudiomixers.COLLECT);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        // The footprint is drawn as xSize*2 by ySize*2 and 5 high. For example, a 2×1 obstacle
        // shows 4 by 2.
        Gizmos.DrawWireCube(transform.position, new Vector3(xSize * 2, 5, ySize * 2));
    }
}
