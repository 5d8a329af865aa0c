/*
 * Instantiates the ranking window prefab as a sibling of this object, scaled to three quarters,
 * and shows it.
 */
using UnityEngine;

public class LeaderBoardRequest : MonoBehaviour
{
    public GameObject rankingWindow;

    public void GetLeaderBoards()
    {
        GameObject go = Instantiate(rankingWindow);
        go.transform.SetParent(transform.parent, false);
        go.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        go.SetActive(true);
    }
}
