/*
 * Holds one received orb donation. TryConsume reports success through its callback.
 */
using UnityEngine;


public class OrbDonation
{
    public OrbManager.OrbColor orbColor = OrbManager.OrbColor.NONE;
    public int amount = 0;
    public long timestamp = 0;
    public string id;

    /// <summary>
    /// A non-positive timestamp reports false at once without contacting the server. Otherwise the
    /// timestamp is handed to GFFOnlineManager.ConsumeMessage under the "OrbDonation" label, which
    /// is left to invoke the callback. With no manager instance the result is false.
    /// </summary>
    public void TryConsume(System.Action<bool> callback)
    {
        if (timestamp <= 0)
        {
            callback(false);
        }else if (GFFOnlineManager.Instance != null)
        {
            GFFOnlineManager.Instance.ConsumeMessage(timestamp, "OrbDonation", callback);
        }
        else
        {
            callback?.Invoke(false);
        }
    }

    public override string ToString()
    {
        return string.Format("[OrbDonation]: {0}, {1}, {2}", orbColor, amount, timestamp);
    }
}
