// Stand-in for the in-app purchase plugins (IAP, IAPProduct, GooglePurchase, GoogleIAB). There is no store
// on this machine: product data echoes the ids asked, every purchase answers unpaid (callback false with an
// error text, on the next frame) and the list of purchased items is empty. Only a test's own call,
// IAP.RecordPaidPurchaseForTest, can make one purchase succeed.
using System;
using System.Collections.Generic;

public class IAPProduct
{
    public string productId;
}

public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased
    }

    public string productId;
    public string developerPayload;
    public GooglePurchaseState purchaseState;
}

public static class IAP
{
    public const string UnpaidError = "Purchase not completed: no store is available on this machine.";

    private static readonly List<string> PaidForTest = new List<string>();

    /// <summary>Purchases waiting on the store: none, ever.</summary>
    public static List<GooglePurchase> androidPurchasedItems
    {
        get { return new List<GooglePurchase>(); }
    }

    public static void init(string androidPublicKey)
    {
    }

    /// <summary>Answers, on the next frame, one product per id asked (the Android SKUs, else the iOS ids).</summary>
    public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus,
        Action<List<IAPProduct>> completionHandler)
    {
        List<IAPProduct> products = new List<IAPProduct>();
        foreach (string id in androidSkus ?? iosProductIdentifiers ?? new string[0])
        {
            if (!products.Exists(p => p.productId == id))
            {
                IAPProduct product = new IAPProduct();
                product.productId = id;
                products.Add(product);
            }
        }
        PluginCallbacks.Later(() => completionHandler(products));
    }

    public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        bool paid = PaidForTest.Remove(productId);
        Console.Out.WriteLine("IAP purchase " + productId + ": " + (paid ? "paid (recorded by a test)" : "not paid"));
        PluginCallbacks.Later(() => completionHandler(paid, paid ? null : UnpaidError));
    }

    /// <summary>
    /// FOR TESTS ONLY: the next purchase of that product succeeds. Neither the game nor the start program
    /// calls this.
    /// </summary>
    public static void RecordPaidPurchaseForTest(string productId)
    {
        PaidForTest.Add(productId);
    }
}

public static class GoogleIAB
{
    public static void consumeProduct(string sku)
    {
        Console.Out.WriteLine("GoogleIAB consume " + sku);
    }
}
