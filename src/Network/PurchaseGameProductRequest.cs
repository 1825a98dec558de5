/*
 * Asks the "purchaseGameProduct" Lambda to buy a product by ID at a given cost type and cost, and
 * reports the outcome asynchronously through successAction on status 200 or errorAction otherwise.
 */
using System;
using Newtonsoft.Json;
using Model;

namespace Network
{
    public class PurchaseGameProductRequest
    {
        public PurchaseGameProductRequest()
        {
        }

        public void Send(int productID, string costType, int cost, Action<PurchaseGameProductResponseData> successAction, Action<long> errorAction)
        {
            PurchaseGameProductRequestData data;
            // All three values are forwarded as given; nothing here validates them before sending.
            data.ProductID = productID;
            data.CostType = costType;
            data.Cost = cost;
            string json = JsonConvert.SerializeObject(data);

            AWSClient.GetInstance().ExecuteLambda(
                "purchaseGameProduct",
                json,
                (int statusCode, string resultText) => {
                    if (statusCode == 200)
                    {
                        PurchaseGameProductResponseData response
                            = JsonConvert.DeserializeObject<PurchaseGameProductResponseData>(resultText);
                        successAction(response);
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("/purchaseGameProduct error={0}", statusCode));
                        errorAction(statusCode);
                    }
                }
            );
        }
    }
}
