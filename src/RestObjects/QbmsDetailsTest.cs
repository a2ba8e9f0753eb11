/*
 * Builds one successful transaction detail carrying a gateway name and twelve named extended
 * values, and passes it to the QbmsDetails constructor. The constructed object is then written to
 * the debug log. The test makes no assertions, so it passes whenever construction and logging
 * finish without an exception. The log output is the only place to check how the extended values
 * were mapped.
 */
#nullable disable
using log4net;
using Newtonsoft.Json;
using NUnit.Framework;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DalbeVik.RestObjects;
using DalbeVik.SubObjects;
using DalbeVik.Utils;
using FileMode = System.IO.FileMode;


namespace DalbeVik.RestObjects;

[TestFixture]
internal class QbmsDetailsTest
{
    /// <summary>
    /// GetCurrentMethod here is the static initializer, so DeclaringType is this test class and the
    /// logger is named after it.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    [Test]
    public void TestConstructorParsing()
    {
        // The constructor takes a list, so the single detail is wrapped in one; more entries can
        // be added to test how several transactions are handled.
        List<RestOrderTransactionDetail> details = new List<RestOrderTransactionDetail>()
        {
            new RestOrderTransactionDetail()
            {
                // The gateway name and success flag sit beside the extended values, so QbmsDetails
                // may filter on either before it reads the name/value pairs.
                TransactionGateway = "QuickBooks Merchant Services",
                TransactionSuccessful = true,
                ExtendedDetails = new List<RestOrderTransactionDetailExtended>()
                {
                    new RestOrderTransactionDetailExtended()
                    {
                        // Each extended detail is a separate name/value pair, and the names must
                        // match exactly the keys the QbmsDetails constructor looks for.
                        ExtendedDetailName = "ReconBatchID",
                        ExtendedDetailValue = "123456789"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "CreditCardTransID",
                        ExtendedDetailValue = "CardID4Eva"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "MerchantAccountNumber",
                        ExtendedDetailValue = "AccountableToNone"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "AuthorizationCode",
                        ExtendedDetailValue = "GotYourAuthorizationRightHere"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "AVSStreet",
                        ExtendedDetailValue = "21JumpStreet"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "AVSZip",
                        ExtendedDetailValue = "ZipityDoDah"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "CardSecurityCodeMatch",
                        ExtendedDetailValue = "MatchMadeInHeaven"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "PaymentGroupingCode",
                        ExtendedDetailValue = "Code4Fun"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "PaymentStatus",
                        ExtendedDetailValue = "StatusQuo"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "TxnAuthorizationTime",
                        ExtendedDetailValue = "BeerTime"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "TxnAuthorizationStamp",
                        ExtendedDetailValue = "TrampStamp"
                    },
                    new RestOrderTransactionDetailExtended()
                    {
                        ExtendedDetailName = "ClientTransID",
                        ExtendedDetailValue = "Booyah"
                    }
                }
            }
        };
        // Everything the object holds comes from the list passed in here; no other setup runs
        // before it.
        QbmsDetails qbmsDetails = new QbmsDetails(details);
        Log.Debug("=======================================================");
        // log4net renders the object as text, so this line shows which of the twelve values the
        // constructor kept.
        Log.Debug(qbmsDetails);
    }
}
