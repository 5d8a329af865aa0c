/*
 * Describes a match in progress between an attacker and a defender, with its combat simulation
 * data. It is built from a GameSparks data object and round-tripped as UTF-8 JSON bytes.
 * ToByteArray and Deserialize use the same settings, so their output reads back into an equal
 * object.
 */
using System.Text;
using static CombatSimulator;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class OngoingMatch {
    public MatchSnapshot matchSnapshot;
    public CombatSimulatorData combatSimulatorData;
    public string id;
    public string matchSnapshotUploadId;
    public string attackerId;
    public string defenderId;
    public bool finished;

    /// <summary>
    /// Only attackerId, defenderId, matchSnapshotUploadId and, when present, the combat data are
    /// read. id, matchSnapshot and finished keep their defaults.
    /// </summary>
    public static OngoingMatch CreateInstance(GameSparks.Core.GSData gsData) {
        OngoingMatch ongoingMatch = new OngoingMatch();
        ongoingMatch.attackerId = gsData.GetString("attackerId");
        UTF8Encoding encoding = new UTF8Encoding();
        string combatSimulatorDataRaw = gsData.GetString("combatSimulationDataJson");
        // A missing combatSimulationDataJson leaves combatSimulatorData null.
        if (combatSimulatorDataRaw != null) {
            ongoingMatch.combatSimulatorData = GFFSerializator<CombatSimulatorData>.Deserialize(encoding.GetBytes(combatSimulatorDataRaw));
        }
        
        ongoingMatch.defenderId = gsData.GetString("defenderId");
        ongoingMatch.matchSnapshotUploadId = gsData.GetString("matchSnapshotUploadId");
        return ongoingMatch;
    }

    public byte[] ToByteArray() {
        JsonSerializerSettings setting = new JsonSerializerSettings();
        setting.TypeNameHandling = TypeNameHandling.Auto;
        setting.Converters.Add(new GameSparksDateTimeConverter());
        setting.Converters.Add(new Vector4Converter());
        setting.Converters.Add(new QuaternionConverter());

        string json = JsonConvert.SerializeObject(this,Formatting.Indented,setting);
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetBytes(json);
    }

    public static OngoingMatch Deserialize(byte[] _object) {
        UTF8Encoding encoding = new UTF8Encoding();

        JsonSerializerSettings setting = new JsonSerializerSettings();
        // Auto on both sides lets $type hints written by ToByteArray restore the runtime types of
        // polymorphic fields.
        setting.TypeNameHandling = TypeNameHandling.Auto;

        setting.Converters.Add(new GameSparksDateTimeConverter());
        setting.Converters.Add(new Vector4Converter());
        setting.Converters.Add(new QuaternionConverter());

        return JsonConvert.DeserializeObject<OngoingMatch>(encoding.GetString(_object), setting);
    }
}
