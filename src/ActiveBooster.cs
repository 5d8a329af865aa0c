using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persisted record of one activated booster. endDate is absolute, measured in server time.
/// </summary>
[Serializable]
public class ActiveBoosterData {
    public string id;
    public BoosterType type;
    public DateTime endDate;
}

/// <summary>
/// Component for showing info on a booster that is active
/// </summary>
public class ActiveBoosterInfo : MonoBehaviour {
    public Text infoText;
    public Text pendingTime;

    public void Init(ActiveBoosterData booster) {
    }
}
