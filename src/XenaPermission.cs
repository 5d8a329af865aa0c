/*
 * Grants loot permission only while the saved game data marks Xena as available.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Limiter Behaviours/new Xena Permission", fileName ="new Xena Permission")]
public class XenaPermission : AbstractPermissionLoot
{
    public override bool HasPermission(){
        return GameFSM.gameData.isXenaAvailable;
    }
}
