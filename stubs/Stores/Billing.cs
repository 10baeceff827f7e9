/*
 * Stands in for the app store's billing behind Purchaser: Buy logs the product and answers on the
 * next frame whether it was paid, which is Paid: false unless a test sets it.
 */
using System;
using UnityEngine;

namespace Stores
{
    public static class Billing
    {
        public static bool Paid;

        public static void Buy(string productId, Action<bool> callback)
        {
            bool paid = Paid;
            Console.Error.WriteLine("store: buy " + productId + (paid ? " paid" : " unpaid"));
            EngineHost.Post(() => callback(paid));
        }
    }
}
