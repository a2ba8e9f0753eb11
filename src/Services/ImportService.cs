using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using DalbeVik.Exceptions;
using DalbeVik.RestObjects;
using DalbeVik.Services.Extensions;
using DalbeVik.Services.QuickBooksAPI;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// Turns a validated order into a QuickBooks transaction.
    /// </summary>
    public class ImportService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly MerchantVo _merchant;

        public ImportService(MerchantVo merchant)
        {
            _merchant = merchant;
        }

        /// <summary>
        ///     The order's single QuickBooks tax code: the accounting code of the most specific
        ///     jurisdiction (postal code, city, county, state, country) that has a positive rate and a
        ///     code, or null when none has.
        /// </summary>
        public static string DetermineLegacyTaxCode(RestOrder order, bool logDecision)
        {
            // Most specific first. The first jurisdiction with both a positive rate and a code
            // wins. For example, with city 1% but no code and county 0.5% with a code, the
            // county's code is returned.
            var jurisdictions = new[]
            {
                ("postal code", order.TaxRatePostalCode, order.TaxPostalCodeAccountingCode), ("city", order.TaxRateCity, order.TaxCityAccountingCode),
                ("county", order.TaxRateCounty, order.TaxCountyAccountingCode), ("state", order.TaxRateState, order.TaxStateAccountingCode),
                ("country", order.TaxRateCountry, order.TaxCountryAccountingCode)
            };
            foreach (var (jurisdiction, rate, code) in jurisdictions)
            {
                if (rate <= 0m || code.IsNullOrEmpty()) continue;
                if (logDecision) Log.Debug("[IS] Order " + order.OrderId + ": tax code [" + code + "] of the " + jurisdiction + " at " + rate + "%.");
                return code;
            }
            if (logDecision) Log.Debug("[IS] Order " + order.OrderId + ": no jurisdiction with a rate and a tax code.");
            return null;
        }

        /// <summary>
        /// Adds the order, just validated, as a sales receipt, or as an invoice when it is a
        /// purchase order, COD or the settings import every order as an invoice. A transaction
        /// QuickBooks refuses becomes a mapping issue of the order and gives false.
        /// </summary>
        public Task<bool> ImportOrdersAsync(RestOrder order)
        {
            // A fuzzy customer match passes validation without a customer: it needs review first.
            if (order.CustomerListId == null)
            {
                // Unmapping also sets Validated to false, so the order waits for review and
                // revalidation before another attempt.
                AddIssue(order, "Unable to import order because its customer is not mapped to a QuickBooks customer yet.  Please review the customer.",
                    "Customer", MappingIssue.Resolution.ReviewCustomerFuzzyMatch);
                return Task.FromResult(false);
            }

            // An invoice carries terms and no payment. A sales receipt carries a payment method,
            // deposit account and card details, and no terms.
            bool asInvoice = order.IsPurchaseOrder() || order.IsCod() || _merchant.Settings.ImportAsInvoice;
            // Must come before BuildInvoice: finding the tax group of a multi-rate order queries
            // QuickBooks over this session.
            if (!_merchant.Quickbooks.IsConnected) _merchant.Quickbooks.Connect();
            QuickbooksInvoice invoice = BuildInvoice(order, asInvoice);
            invoice.LogEntireObject();
            try
            {
                string txnId = asInvoice
                    ? InvoiceAdd.DoInvoiceAdd(_merchant.Quickbooks.SessionManager, invoice)
                    : SalesReceiptAdd.DoSalesReceiptAdd(_merchant.Quickbooks.SessionManager, invoice);
                Log.Info("[IS] Order [" + order.OrderId + "] imported as " + (asInvoice ? "invoice" : "sales receipt") +
                         " [" + txnId + "].");
                return Task.FromResult(true);
            }
            catch (QuickbooksException e)
            {
                // Only QuickBooks refusals become mapping issues. Any other exception leaves the
                // order unchanged and reaches the caller.
                Log.Error("[IS] QuickBooks refused order [" + order.OrderId + "]: " + e.StatusCode + " " + e.StatusMessage);
                AddIssue(order, "QuickBooks did not accept this order: " + e.StatusMessage, "General", MappingIssue.Resolution.None);
                return Task.FromResult(false);
            }
        }

        private static void AddIssue(RestOrder order, string message, string mapping, MappingIssue.Resolution resolution)
        {
            order.Validated = false;
            order.MappingIssues.Add(new MappingIssue { Mapping = mapping, Message = message, SuggestedResolution = resolution });
        }

        private QuickbooksInvoice BuildInvoice(RestOrder order, bool asInvoice)
        {
            SettingsVo settings = _merchant.Settings;
            MappingVo mapping = _merchant.Mapping;
            // The first non-empty name wins, in this priority: order class, screen branding theme,
            // storefront, then the customer profile's class. When none is set, no class is sent.
            string orderClass = new[]
            {
                settings.ImportClass ? order.QbClass : null,
                settings.SbtToOrderClass ? order.ScreenBrandingThemeCode : null,
                settings.StoreFrontToOrderClass ? order.StoreFront : null,
                order.CustomerProfile?.QbClass
            }.FirstOrDefault(name => name.IsNotNullOrEmpty());
            // A gift certificate always maps to "GIFT CARD", cash to "CASH", and any other method
            // to its accounting code. Lookups use the upper-cased name.
            string paymentMethod = order.IsGiftCertificate() ? "GIFT CARD"
                : "CASH".EqualsIgnoreCase(order.PaymentMethod) ? "CASH" : order.PaymentMethodAccountingCode;
            // COD always uses the COD terms. Otherwise the terms are the order's when the settings
            // import them, else the default invoice terms.
            string terms = order.IsCod() ? "COD" : settings.ImportTerms ? order.Terms : settings.DefaultInvoiceTerms;

            var invoice = new QuickbooksInvoice
            {
                CustomerListId = order.CustomerListId,
                InvoiceNumber = order.OrderId,
                OrderDate = order.OrderDate,
                PurchaseOrderNumber = order.PurchaseOrderNumber,
                // QuickBooks keeps up to 4095 characters in the memo, but only 41 in an address note.
                Memo = string.Join("\n", new[] { order.SpecialInstructions, order.MerchantNotes }.Where(note => note.IsNotNullOrEmpty())),
                ClassListId = mapping.ClassList.Get(orderClass.NotNullToUpper()),
                SalesRepListId = settings.ImportSalesRep ? mapping.SalesRepList.Get(order.SalesRepCode.NotNullToUpper()) : null,
                TermsListId = asInvoice ? mapping.TermsList.Get(terms.NotNullToUpper()) : null,
                PaymentMethodRefListId = asInvoice ? null : mapping.PaymentMethodList.Get(paymentMethod.NotNullToUpper()),
                DepositToAccountRefListId = asInvoice ? null : mapping.AccountList.Get(
                    BriroRenExtensions.Coalasce(order.PaymentMethodDepositToAccount, settings.DepositToAccount).NotNullToUpper()),
                // The Canadian version taxes through the customer's and items' tax codes instead.
                ItemSalesTaxRefListId = settings.CanadianVersion ? null : SalesTaxListId(order)
            };

            // Company and name take the first address lines, so the street moves down a line when
            // the company is set.
            string[] bill = AddressLines(order.BillToCompany, order.BillToFirstName, order.BillToLastName, order.BillToAddress1, order.BillToAddress2);
            invoice.BillAddressAddr1 = bill[0];
            invoice.BillAddressAddr2 = bill[1];
            invoice.BillAddressAddr3 = bill[2];
            invoice.BillAddressAddr4 = bill[3];
            invoice.BillAddressCity = order.BillToCity;
            invoice.BillAddressState = order.BillToState;
            invoice.BillAddressPostalCode = order.BillToZip;
            invoice.BillAddressCountry = order.BillToCountry;
            string[] ship = AddressLines(order.ShipToCompany, order.ShipToFirstName, order.ShipToLastName, order.ShipToAddress1, order.ShipToAddress2);
            invoice.ShipAddressAddr1 = ship[0];
            invoice.ShipAddressAddr2 = ship[1];
            invoice.ShipAddressAddr3 = ship[2];
            invoice.ShipAddressAddr4 = ship[3];
            invoice.ShipAddressCity = order.ShipToCity;
            invoice.ShipAddressState = order.ShipToState;
            invoice.ShipAddressPostalCode = order.ShipToZip;
            invoice.ShipAddressCountry = order.ShipToCountry;

            // Card details apply to sales receipts only; InvoiceAdd has no place for them.
            if (!asInvoice) AddCardDetails(order, invoice);
            AddLines(order, invoice);
            return invoice;
        }

        /// <summary>
        /// The tax item of the header: AvaTax's, the tax group of an order taxed by several
        /// jurisdictions, else the order's one tax code or the zero tax item, as validation
        /// checked them.
        /// </summary>
        private string SalesTaxListId(RestOrder order)
        {
            MappingVo mapping = _merchant.Mapping;
            // AvaTax takes precedence over both the tax group and the single code.
            if (_merchant.Settings.UseAvatax) return mapping.TaxListByName.Get("AVATAX");
            // The legacy method forces a single code even when several jurisdictions charged tax.
            // Null is returned when no group of the formatted name exists.
            if (!_merchant.Settings.UseLegacyTaxCodeMethod && order.HasMultipleTaxRates())
                return ItemSalesTaxGroupQuery.DoItemSalesTaxGroupQueryByName(_merchant.Quickbooks.SessionManager,
                    MappingService.FormatTaxGroupName(order))?.ListId;
            string code = DetermineLegacyTaxCode(order, true);
            // An order with no coded jurisdiction still gets a tax item, the zero-rate one.
            return code.IsNullOrEmpty() ? mapping.ZeroTaxListId : mapping.TaxListByName.Get(code.ToUpper());
        }

        /// <summary>
        /// Company, name and street lines, empty ones left out, in the first four address lines.
        /// </summary>
        private static string[] AddressLines(string company, string firstName, string lastName, string address1, string address2)
        {
            // A missing first or last name leaves no stray space, and with both missing the empty
            // name is dropped.
            string name = (firstName + " " + lastName).Trim();
            string[] lines = new[] { company, name, address1, address2 }.Where(line => line.IsNotNullOrEmpty()).ToArray();
            // Pads with nulls to exactly four lines, which InvoiceAdd then leaves out. Five inputs
            // with one joined name never need more than four. For example, no company, "First
            // Last", "1 Main St" and no second street line give "First Last", "1 Main St", null,
            // null.
            Array.Resize(ref lines, 4);
            return lines;
        }

        /// <summary>
        /// Card number and gateway result, when the settings import them and the gateway sent
        /// its extended details.
        /// </summary>
        private void AddCardDetails(RestOrder order, QuickbooksInvoice invoice)
        {
            QbmsDetails qbms = order.QbmsDetails;
            // A card number without the gateway's extended details adds nothing, so the receipt is
            // left without card data.
            if (!_merchant.Settings.ImportQbms || order.CardNumber == null || !qbms.HasExtendedDetails) return;
            CreditCardInfo card = new MappingService(_merchant, order).GetCreditCardInfo();
            invoice.CreditCardNumber = card.CreditCardNumber;
            invoice.ExpirationMonth = card.ExpirationMonth;
            invoice.ExpirationYear = card.ExpirationYear;
            invoice.NameOnCard = card.NameOnCard;
            invoice.CreditCardAddress = card.CreditCardAddress;
            invoice.CreditCardPostalCode = card.CreditCardPostalCode;
            invoice.ResultCode = "0";
            invoice.ResultMessage = "Approved";
            invoice.AuthorizationCode = qbms.AuthorizationCode;
            invoice.AvsStreet = qbms.AvsStreet;
            invoice.AvsZip = qbms.AvsZip;
            invoice.CardSecurityCodeMatch = qbms.CardSecurityCodeMatch;
            invoice.ClientTransId = qbms.ClientTransId;
            invoice.CreditCardTransId = qbms.CreditCardTransId;
            invoice.MerchantAccountNumber = qbms.MerchantAccountNumber;
            invoice.PaymentGroupingCode = qbms.PaymentGroupingCode;
            invoice.PaymentStatus = qbms.PaymentStatus;
            invoice.ReconBatchId = qbms.ReconBatchId;
            invoice.TxnAuthorizationStamp = qbms.TxnAuthorizationStamp;
            invoice.TxnAuthorizationTime = qbms.TxnAuthorizationTime;
        }

        /// <summary>
        /// Every charge of the order becomes a line: items (a group item as its member items,
        /// kit components unless the settings ignore them), coupons,
        /// shipping, gift charge, gift wrap, buySAFE, gift certificate and surcharge.
        /// </summary>
        private void AddLines(RestOrder order, QuickbooksInvoice invoice)
        {
            SettingsVo settings = _merchant.Settings;
            MappingVo mapping = _merchant.Mapping;
            // This override applies only to item lines. Coupons, shipping and other charges keep
            // their item's own tax code.
            string itemTaxCode = mapping.TaxListByName.Get(settings.ItemTaxCodeOverride.NotNullToUpper());
            foreach (RestOrderItem item in order.Items)
            {
                if (item.KitComponent && settings.IgnoreKitComponentItems) continue;
                QuickbooksItem qbItem = GetItem(item.ItemId);
                string classListId = settings.ImportClass ? mapping.ClassList.Get(item.QbClass.NotNullToUpper()) : null;
                // Site codes are looked up as sent, without upper-casing.
                string siteListId = item.InventorySiteCode == null ? null : mapping.InventorySites.Get(item.InventorySiteCode);
                if (qbItem.IsGroupItem())
                {
                    // The order's amount is shared out over the members by their QuickBooks
                    // prices (by quantity unless every price is known); the last takes what
                    // rounding left.
                    var members = qbItem.GroupLineItems
                        .Select(member => (part: mapping.ItemListByListId[member.ListId], quantity: item.Quantity * member.Quantity)).ToList();
                    // One member without a price switches the whole group to sharing by quantity.
                    bool byPrice = members.All(member => member.part.SalesPrice > 0m);
                    decimal weights = members.Sum(member => member.quantity * (byPrice ? member.part.SalesPrice : 1m));
                    decimal total = item.Quantity * item.UnitCost, left = total;
                    for (int i = 0; i < members.Count; i++)
                    {
                        var (part, quantity) = members[i];
                        decimal share = quantity * (byPrice ? part.SalesPrice : 1m) / weights;
                        // For example, total 20 with member weights 6 and 2 gives 15.00, and the
                        // last member takes the remaining 5.00. Equal thirds of 10 give 3.33, 3.33
                        // and 3.34, so the lines always add up to the total.
                        decimal amount = i == members.Count - 1 ? left : Math.Round(total * share, 2);
                        left -= amount;
                        AddLine(invoice, part, part.SalesDescription, amount, quantity, classListId, itemTaxCode, siteListId);
                    }
                }
                else
                {
                    string description = settings.UseDefaultItemDescriptions ? qbItem.SalesDescription : item.Description;
                    AddLine(invoice, qbItem, description, item.Quantity * item.UnitCost, item.Quantity, classListId, itemTaxCode, siteListId);
                }
            }

            foreach (RestOrderCoupon coupon in order.Coupons)
                AddLine(invoice, GetItem(coupon.CouponAccountingCode), "Coupon " + coupon.CouponCode, -coupon.DiscountAmount);
            if (order.ShippingMethodAccountingCode.IsNotNullOrEmpty())
                AddLine(invoice, GetItem(order.ShippingMethodAccountingCode), order.ShippingMethod,
                    order.ShippingHandlingTotal - order.ShippingHandlingTotalDiscount);
            if (order.GiftCharge > 0m)
                AddLine(invoice, GetItem(order.GiftChargeAccountingCode), "Gift Charge", order.GiftCharge);
            // Gift wrap is added whenever it has a title, even at zero cost.
            if (BriroRenExtensions.IsNotEmpty(order.GiftWrapTitle))
                AddLine(invoice, GetItem(order.GiftWrapAccountingCode), "Gift Wrap: " + order.GiftWrapTitle, order.GiftWrapCost);
            if (order.BuysafeBondCost > 0m)
                AddLine(invoice, GetItem("buySAFE"), "buySAFE Bond", order.BuysafeBondCost);
            // The gift certificate is a negative line against the item named "Gift Certificate",
            // added whenever a code was sent.
            if (order.GiftCertificateCode != null)
                AddLine(invoice, GetItem("Gift Certificate"), "Gift Certificate " + order.GiftCertificateCode, -order.GiftCertificateAmount);
            if (order.Surcharge > 0m)
                AddLine(invoice, GetItem(order.SurchargeAccountingCode), "Surcharge", order.Surcharge);
        }

        private static void AddLine(QuickbooksInvoice invoice, QuickbooksItem item, string description, decimal amount,
            decimal quantity = 0m, string classListId = null, string taxListId = null, string siteListId = null)
        {
            invoice.LineItems.Add(new QuickbooksInvoiceLineItem
            {
                ItemRefListId = item.ListId,
                Description = description,
                Amount = amount,
                Quantity = quantity,
                ClassListId = classListId,
                SalesTaxCodeRefListID = taxListId,
                InventorySiteRefListID = siteListId
            });
        }

        private QuickbooksItem GetItem(string name)
        {
            // Full name first, so a sub-item's full path wins over a short name that several items
            // may share.
            return _merchant.Mapping.ItemByFullName.Get(name.NotNullToUpper()) ??
                   _merchant.Mapping.ItemByName.Get(name.NotNullToUpper());
        }
    }
}
