/*
 * Serializable snapshot used for recovery. It holds a save string (Base64) plus HQ level, fame,
 * prestige, power, progress, city level and a timestamp, each exposed through a named property
 * over a short field. It also keeps a player id, a change list and a sent flag. HasChanges is true
 * only when the list exists and is non-empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class OnlineMessageRecoveryData {

    string id = string.Empty;
    List<string> changeLog = new List<string>();
    public string d;
    public int l;
    public int f;
    public int a;
    public int b;
    public int c;
    public int e;
    public long t;

    public string Base64 { get => d; set => d = value; }
    public int HqLevel { get => l; set => l = value; }
    public int Fame { get => f; set => f = value; }
    public int Prestige { get => a; set => a = value; }
    public int Power { get => b; set => b = value; }
    public int Progress { get => c; set => c = value; }
    public int CityLevel { get => e; set => e = value; }
    public long Timestamp { get => t; set => t = value; }
    public string PlayerID { get => id; set => id = value; }
    public List<string> ChangeLog { get => changeLog; set => changeLog = value; }
    public bool HasChanges { get => changeLog != null && changeLog.Count > 0; }
    private bool wasSent = false;
    public bool WasSent { get => wasSent; set => wasSent = value; }

    public override string ToString()
    {
        return string.Format("City: {0}  HQ: {1}  Fame: {2}  Prestige: {3}  Power: {4}  Progress: {5}", e, l, f, a, b, c);
    }
}
