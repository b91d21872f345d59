// Stand-in for the store's billing (in-app purchases): every purchase is answered unpaid unless a test sets TestAnswerPaid.
using System;
using StandIns;
using UnityEngine;

namespace Billing
{
    public class BillingStore
    {
        /// <summary>
        /// Only a test sets this; the game and the host never do.
        /// </summary>
        public static bool TestAnswerPaid;

        /// <summary>
        /// Answers on a later frame with (true, productId) when paid, else (false, "unpaid").
        /// </summary>
        public void Purchase(string productId, Action<bool, string> done)
        {
            Debug.Log("Billing: purchase of " + productId + " requested");
            LaterFrame.Run(() =>
            {
                bool paid = TestAnswerPaid;
                Debug.Log("Billing: purchase of " + productId + (paid ? " paid" : " unpaid"));
                done(paid, paid ? productId : "unpaid");
            });
        }
    }
}
