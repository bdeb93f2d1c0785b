/*
 * Checks purchases against a remote validation server. Ping and ValidatePurchase start coroutines
 * on the IAPManager singleton and report a bool through their callback. Validation extracts a
 * purchase token from the receipt, posts it to a URL built from the app id and the store-specific
 * product id, and accepts the purchase only if the response has both success and valid set to
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.IAP
{
    internal class PurchaseValidator
    {
        private const string RootUrl = "https://api-mobile.store-validation.example";
        private const string PingUrl = RootUrl + "/api/ping";
        /// <summary>
        /// The first placeholder is the validation app id, the second the store-specific product
        /// id.
        /// </summary>
        private const string ValidationUrlTemplate = RootUrl + "/api/apps/{0}/products/{1}/transactions/validate";

        /// <summary>
        /// Only the ping uses this limit; the validation request has none of its own.
        /// </summary>
        private const float DEFAULT_TIMEOUT_SECONDS = 5;

        private string _validationAppId;

        public PurchaseValidator(string validationAppId)
        {
            _validationAppId = validationAppId;
        }

        /// <summary>
        /// Runs the coroutine on the manager's GameObject, creating it through Instance if needed.
        /// </summary>
        public void Ping(Action<bool> callback)
        {
            ((MonoBehaviour) IAPManager.Instance).StartCoroutine(PerformPing(callback));
        }

        public void ValidatePurchase(ProductWrapper wrapper, Action<bool> callback)
        {
            ((MonoBehaviour) IAPManager.Instance).StartCoroutine(PerformValidation(wrapper, callback));
        }

        private IEnumerator PerformPing(Action<bool> callback)
        {
            Debug.Log("Pinging...");

            // Frame times are subtracted until the request finishes or 5 seconds have passed, for
            // example about 300 frames at 60 fps.
            var timeout = DEFAULT_TIMEOUT_SECONDS;
            var www = new WWW(PingUrl);
            while (!www.isDone && timeout > 0)
            {
                timeout -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            if (!www.isDone)
            {
                Debug.LogError("Ping failed: timeout!");
                callback(false);
                yield break;
            }

            // Success needs no transport error and a JSON body whose "success" is true. A missing
            // key or non-bool value throws, is caught, and ends in callback(false).
            if (www.error == null)
            {
                try
                {
                    var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.text);
                    var success = (bool) jsonObject["success"];
                    
                    if (success)
                    {
                        Debug.Log("Ping succeeded");
                        callback(true);
                        yield break;
                    }
                    
                    Debug.LogWarning("Ping failed: " + www.text);
                }
                catch (Exception e)
                {
                    Debug.LogError("Can't parse " + www.text + ": " + e);
                }
            }
            else
            {
                Debug.LogError("Ping failed: " + www.error);
            }

            callback(false);
        }

        /// <summary>
        /// Extracts the token, posts it, and maps the response to a bool. A token that cannot be
        /// extracted, or a transport error, reports false.
        /// </summary>
        private IEnumerator PerformValidation(ProductWrapper wrapper, Action<bool> callback)
        {
            var product = wrapper.Product;
            Debug.Log("[IAP] Validating purchase: " + product.definition.id);

            string purchaseToken;
            try
            {
                purchaseToken = GetPurchaseToken(product.receipt);
            }
            catch (Exception ex)
            {
                Debug.LogError("Can't extract purchase token from receipt: \"" + product.receipt +  "\". Exception: " + ex);
                callback(false);
                yield break;
            }

            if (string.IsNullOrEmpty(purchaseToken))
            {
                Debug.LogError("[IAP] Token is empty");
                yield break;
            }

            var www = CreateWww(product.definition.storeSpecificId, purchaseToken);
            // Yielding the WWW suspends the coroutine until the request completes.
            yield return www;

            if (www.error != null)
            {
                Debug.LogError("Error when validating purchase: " + www.error);
                callback(false);
                yield break;
            }

            var response = www.text;
            var result = ParseResponse(wrapper, response);            

            Debug.Log("[IAP] TEMP result: " + result);
            callback(result);
        }

        /// <summary>
        /// Returns true only when "success" and "valid" are both true; a missing "valid" counts as
        /// false. For example, {"success":true,"valid":false,"error_msg":"x"} logs that the
        /// transaction is not valid and returns false. Bad JSON, or a missing "success" or
        /// "error_msg" key, also ends as false through the catch.
        /// </summary>
        private bool ParseResponse(ProductWrapper wrapper, string response)
        {
            try
            {
                Debug.Log("[IAP] Response: " + response + " for " + wrapper.Id);
                var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(response);
                var success = (bool) jsonObject["success"];
                var valid = jsonObject.ContainsKey("valid") ? (bool) jsonObject["valid"] : false;

                if (success && valid)
                {
                    Debug.Log("[IAP] Purchase valid: " + wrapper.Id);
                    return true;
                }

                if (success && !valid)
                {
                    Debug.LogError("[IAP] Transaction is not valid: " + jsonObject["error_msg"]);
                }
                else if (!success)
                {
                    Debug.LogError("[IAP] Server can't validate transaction: " + jsonObject["error_msg"]);
                }
                
                return false;
            }
            catch (Exception e)
            {
                Debug.LogError("Can't parse response: " + e);
                return false;
            }
        }

        /// <summary>
        /// Because a body is given, WWW sends a POST. The token is inserted unquoted because
        /// GetPurchaseToken already returns it JSON-serialized, so a token abc produces
        /// {"purchase_token":"abc"}.
        /// </summary>
        private WWW CreateWww(string storeSpecificId, string purchaseToken)
        {
            var url = string.Format(ValidationUrlTemplate, _validationAppId, storeSpecificId);
            var body = "{\"purchase_token\":" + purchaseToken + "}";

            var headers = new Dictionary<string, string>
            {
                {"Content-Type", "application/json"},
                {"Content-Length", body.Length.ToString()}
            };

            var encoding = new System.Text.UTF8Encoding();
            var bodydata = encoding.GetBytes(body);
            var www = new WWW(url, bodydata, headers);
            return www;
        }
        
        /// <summary>
        /// Parses three levels: the receipt JSON, its "Payload" string, then that payload's "json"
        /// string. It serializes the "purchaseToken" value back to JSON text, which quotes and
        /// escapes a string token.
        /// </summary>
        private string GetPurchaseToken(string json)
        {
            var jsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            var internalJsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonObject["Payload"].ToString());
            var json4 = JsonConvert.DeserializeObject<Dictionary<string, object>>(internalJsonObject["json"].ToString());
            return JsonConvert.SerializeObject(json4["purchaseToken"]);
        }
    }
}
