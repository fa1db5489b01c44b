// Stand-in for the in-app billing service: it answers unpaid (no receipt, no price). Only a test's own call to
// SetPaid makes a purchase go through, with a stand-in receipt.
using System;
using StandIn;

public class UnityIap
{
    static UnityIap _instance;
    static UnityIap() => Engine.Resetting += () => _instance = null;
    public static UnityIap Instance => _instance ?? (_instance = new UnityIap());

    bool _paid;

    /// <summary>For tests only: purchases from now on are paid.</summary>
    public void SetPaid(bool paid) => _paid = paid;

    /// <summary>No price is known to the stand-in.</summary>
    public string GetProductPrice(string productId) => string.Empty;

    public void BuyProductID(string productId, Action<JSONObject> done, Action failed)
    {
        Engine.Output("[Billing] purchase " + productId + (_paid ? ": paid" : ": not paid"));
        if (!_paid)
        {
            failed?.Invoke();
            return;
        }
        JSONObject receipt = new JSONObject(JSONObject.Type.OBJECT);
        receipt.AddField("productId", productId);
        receipt.AddField("orderId", "standin-order-" + Guid.NewGuid().ToString("N"));
        done?.Invoke(receipt);
    }
}
