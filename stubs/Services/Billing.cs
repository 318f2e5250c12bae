// Stand-in for the store's billing service (no store here). It answers unpaid: a purchase fails
// and a restore finds nothing. Only a test's own SetPaid call makes a product paid.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Billing
{
    static readonly HashSet<string> paid = new HashSet<string>();

    /// <summary>
    /// True when the product is paid.
    /// </summary>
    public static bool Purchase(string productId)
    {
        bool done = paid.Contains(productId);
        Debug.Log("[billing] purchase " + productId + (done ? ": paid" : ": failed (unpaid)"));
        return done;
    }

    /// <summary>
    /// The paid products.
    /// </summary>
    public static string[] Restore()
    {
        Debug.Log("[billing] restore: " + paid.Count + " product(s)");
        return paid.ToArray();
    }

    /// <summary>
    /// For tests only (internal, visible to them alone); SetPaid(id, false) undoes it.
    /// </summary>
    internal static void SetPaid(string productId, bool isPaid = true)
    {
        if (isPaid)
        {
            paid.Add(productId);
        }
        else
        {
            paid.Remove(productId);
        }
    }
}
