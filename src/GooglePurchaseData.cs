using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The purchase data of a Google Play receipt: the receipt's Payload holds a "json" string with
/// the INAPP_PURCHASE_DATA fields.
/// </summary>
public class GooglePurchaseData
{
    public GooglePurchaseJson json;

    public GooglePurchaseData(string receipt)
    {
        var payload = JObject.Parse(JObject.Parse(receipt).Value<string>("Payload"));
        json = JsonConvert.DeserializeObject<GooglePurchaseJson>(payload.Value<string>("json"));
    }

    public struct GooglePurchaseJson
    {
        public string autoRenewing;
    }
}
