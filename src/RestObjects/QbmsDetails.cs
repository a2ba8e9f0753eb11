/*
 * Gathers the merchant-services values of an order's transactions into one object. The constructor
 * walks the extended details of each successful transaction and copies the value of each known
 * name into its matching property. HasExtendedDetails tells whether any known name was found, and
 * ToString lists all twelve values.
 */
#nullable disable
using System.Collections.Generic;

using DalbeVik.SubObjects;

namespace DalbeVik.RestObjects;

/**
 * The QuickBooks Merchant Services details of an order's successful transactions, each extended
 * detail name mapped onto its own field.
 */

public class QbmsDetails
{
    public string ReconBatchId { get; set; }
    public string CreditCardTransId { get; set; }
    public string MerchantAccountNumber { get; set; }
    public string AuthorizationCode { get; set; }
    public string AvsStreet { get; set; }
    public string AvsZip { get; set; }
    public string CardSecurityCodeMatch { get; set; }
    public string PaymentGroupingCode { get; set; }
    public string PaymentStatus { get; set; }
    public string TxnAuthorizationTime { get; set; }
    public string TxnAuthorizationStamp { get; set; }
    public string ClientTransId { get; set; }

    /// <summary>
    /// Set only by the constructor; it stays false for a null list, when every transaction failed,
    /// or when no extended name matches.
    /// </summary>
    public bool HasExtendedDetails { get; private set; }

    public QbmsDetails(List<RestOrderTransactionDetail> transactionDetails)
    {
        // A null list leaves every property null.
        if (transactionDetails == null) return;
        foreach (RestOrderTransactionDetail detail in transactionDetails)
        {
            // Failed transactions, and transactions without extended details, are skipped.
            if (!detail.TransactionSuccessful || detail.ExtendedDetails == null) continue;
            foreach (RestOrderTransactionDetailExtended extended in detail.ExtendedDetails)
            {
                string value = extended.ExtendedDetailValue;
                // Names match case-sensitively, and a later successful transaction overwrites an
                // earlier one: two ReconBatchID entries, 11 then 12, leave 12.
                switch (extended.ExtendedDetailName)
                {
                    case "ReconBatchID": ReconBatchId = value; break;
                    case "CreditCardTransID": CreditCardTransId = value; break;
                    case "MerchantAccountNumber": MerchantAccountNumber = value; break;
                    case "AuthorizationCode": AuthorizationCode = value; break;
                    case "AVSStreet": AvsStreet = value; break;
                    case "AVSZip": AvsZip = value; break;
                    case "CardSecurityCodeMatch": CardSecurityCodeMatch = value; break;
                    case "PaymentGroupingCode": PaymentGroupingCode = value; break;
                    case "PaymentStatus": PaymentStatus = value; break;
                    case "TxnAuthorizationTime": TxnAuthorizationTime = value; break;
                    case "TxnAuthorizationStamp": TxnAuthorizationStamp = value; break;
                    case "ClientTransID": ClientTransId = value; break;
                    // An unknown name moves on to the next detail without setting
                    // HasExtendedDetails.
                    default: continue;
                }
                HasExtendedDetails = true;
            }
        }
    }

    public override string ToString()
    {
        return $"ReconBatchId: {ReconBatchId}, CreditCardTransId: {CreditCardTransId}, MerchantAccountNumber: {MerchantAccountNumber}, AuthorizationCode: {AuthorizationCode}, AvsStreet: {AvsStreet}, AvsZip: {AvsZip}, CardSecurityCodeMatch: {CardSecurityCodeMatch}, PaymentGroupingCode: {PaymentGroupingCode}, PaymentStatus: {PaymentStatus}, TxnAuthorizationTime: {TxnAuthorizationTime}, TxnAuthorizationStamp: {TxnAuthorizationStamp}, ClientTransId: {ClientTransId}";
    }
}
