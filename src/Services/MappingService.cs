/*
 * Checks one downloaded order against the merchant's QuickBooks lookup tables before import, and
 * records each problem it finds as a MappingIssue on the order itself. Validate is the single
 * entry point. It opens the QuickBooks connection if needed and resolves the tax list IDs into
 * instance fields. It then checks every line item, runs a fixed sequence of order-level checks,
 * and finally resolves the customer through _merchant.Quickbooks. Most checks only read the
 * upper-cased lookups in MappingVo. However, the tax check may add a sales tax group in
 * QuickBooks, and the customer and payment steps write values back onto the order.
 * DisconnectQuickBooks runs in a finally block on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using DalbeVik.Exceptions;
using DalbeVik.RestObjects;
using DalbeVik.Services.Extensions;
using DalbeVik.Services.QuickBooksAPI;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    public class MappingService
    {
        /// <summary>
        /// Logger named after the declaring type found through reflection, so this class's debug
        /// and error entries can be filtered by type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Name placed in the company field of a single customer that receives the order in
        /// ValidateCustomerBySingleton. It is null when the order's customer profile is tracked
        /// separately, which makes ValidateCustomer fall through to the normal matching route.
        /// </summary>
        private readonly string _importIndividualAs;
        private readonly MappingVo _mapping;
        private readonly MerchantVo _merchant;
        /// <summary>
        /// Upper-cased NonTaxableCode from the mapping. GetCustomerTaxCode returns it only in the
        /// Canadian branch, when the profile is tax exempt or the order has no legacy tax code.
        /// </summary>
        private readonly string _nonTaxableCode;
        private readonly RestOrder _order;

        /// <summary>
        /// QuickBooks list ID for the legacy tax code, or ZeroTaxListId when the order has no code.
        /// It stays null until Validate calls LookupLegacyTaxListID. The three customer routes pass
        /// it along unless _avataxListID is non-empty.
        /// </summary>
        private string _legacyTaxListID;
        /// <summary>
        /// Tax code string from ImportService.DetermineLegacyTaxCode. Whether it is empty decides
        /// several branches: the zero-tax fallback, the per-jurisdiction checks in ValidateTax, and
        /// the taxable/nontaxable choice in GetCustomerTaxCode.
        /// </summary>
        private string _legacyTaxQuickbooksCode;
        /// <summary>
        /// List ID of the tax item named AVATAX. It is filled only by Validate and only when
        /// UseAvatax is on. When non-empty, it replaces _legacyTaxListID as the tax list ID in
        /// every customer call.
        /// </summary>
        private string _avataxListID;

        /// <summary>
        /// Customer fields built once from the order and the merchant settings. They are shared by
        /// the company and normal customer routes and supply the email and company used in issue
        /// messages.
        /// </summary>
        private readonly CustomerFormattedFields _cff;

        /// <summary>
        /// Stores the merchant and order and precomputes the values read by the public
        /// GetCustomerTaxCode and LookupLegacyTaxListID. Both fields needed by those methods,
        /// _nonTaxableCode and _legacyTaxQuickbooksCode, are set here, so neither method requires
        /// Validate to have run first.
        /// </summary>
        public MappingService(MerchantVo merchant, RestOrder order)
        {
            _merchant = merchant;
            _order = order;
            _cff = new CustomerFormattedFields(order, merchant.Settings);

            _mapping = _merchant.Mapping;
            _nonTaxableCode = _mapping.NonTaxableCode.NotNullToUpper();
            // The customer screens call GetCustomerTaxCode and LookupLegacyTaxListID without
            // validating, so the order's tax code is set here as well.
            _legacyTaxQuickbooksCode = ImportService.DetermineLegacyTaxCode(_order, false);
            // TrackSeparately is compared with == true, so a null profile, a null flag or false
            // all fall back to the ImportIndividualAs setting. Only an explicit true clears it.
            _importIndividualAs = _order?.CustomerProfile?.TrackSeparately == true ? null : _merchant.Settings.ImportIndividualAs;
        }

        /// <summary>
        /// Returns true only when the order's MappingIssues list is empty once all checks finish.
        /// Issues are appended and nothing here clears the list, so issues already present before
        /// the call also make the result false. The order of steps matters: the tax list IDs must
        /// be resolved before ValidateTax and the customer routes read them.
        /// </summary>
        public bool Validate()
        {
            Log.Debug("[MS] Beginning Validation of Order [" + _order.OrderId + "]");

            // Check that we still have a connection.
            if (!_merchant.Quickbooks.IsConnected) _merchant.Quickbooks.Connect();

            try
            {
                Log.Debug("[MS] Checking Zero Tax List ID");
                // A missing zero-tax item adds an issue but does not stop validation.
                // LookupLegacyTaxListID would still return ZeroTaxListId, as it stands, for an
                // order without a tax code.
                if (_mapping.ZeroTaxListId.IsNullOrEmpty())
                    AddIssue(
                        "No <strong>zero sales tax</strong> has been configured in your QuickBooks.  First, ensure you have sales tax turned on for your company under the company preferences section in QuickBooks (Edit &rarr; Preferences &rarr; Sales Tax).Next, within QuickBooks, click on Lists &rarr; Item List, and add a <code>Sales Tax Item</code> called <strong>\"Out of State\"</strong> with a tax percentage of <strong>0.0%</strong>.",
                        "Tax", resolution: MappingIssue.Resolution.CreateOutOfStateTax);

                // Purchase orders, COD orders, or the ImportAsInvoice setting mark the order as an
                // invoice. ValidatePaymentMethod then skips the payment method accounting code
                // check, while the COD term and deposit account checks still run.
                bool treatLikeInvoice = _order.IsPurchaseOrder() || _order.IsCod() || _merchant.Settings.ImportAsInvoice;
                if (treatLikeInvoice)
                    Log.Debug("[MS] Considering this order a purchase order, so importing an invoice");

                if (_merchant.Settings.UseAvatax)
                {
                    // Looked up by the literal name AVATAX. If the tax list has no such entry,
                    // ValidateTax reports it, and that report also suppresses the legacy code and
                    // tax group checks.
                    _avataxListID = _mapping.TaxListByName.Get("AVATAX");
                }

                // Recomputed here so that LookupLegacyTaxListID, which reads this field on the
                // next line, chooses between the zero-tax ID and the mapped tax ID from the
                // current value.
                _legacyTaxQuickbooksCode = ImportService.DetermineLegacyTaxCode(_order, false);
                _legacyTaxListID = LookupLegacyTaxListID();

                // With no items, nothing else is checked and false is returned. The return still
                // passes through the finally block, so the connection is disconnected on this path
                // too.
                if (!_order.HasItems())
                {
                    AddIssue(
                        "Unable to validate order because there are no items in the order.  QuickBooks will not accept an order without items.  This issue prevents further validation.  An order may have no items if they were all refunded.  In this situation, select the order and click the <strong>Mark as Reported</strong> button to skip importing to QuickBooks and remove it from this screen.");
                    return false;
                }

                Log.Debug("[MS] Checking Items - Start");
                // Check Items
                foreach (RestOrderItem item in _order.Items)
                    ValidateItem(item);

                Log.Debug("[MS] Checking Items - Finish");

                try
                {
                    // These checks run in this fixed order. Among them, only ValidateBuySafe
                    // throws on purpose, a QuickbooksConfigurationException after it adds its own
                    // issue. That throw skips every later call in this block, including the card
                    // details and the customer step. ValidateCouponAccountCodesExist and
                    // ValidateShippingMethod catch their own exceptions internally.
                    ValidateCustomerDefaults();
                    ValidateCouponAccountCodesExist();
                    ValidateShippingMethod();
                    ValidateTax();
                    ValidateSalesRepCode();
                    ValidateTerms();
                    ValidateClass();
                    ValidateGiftCharge();
                    ValidateGiftWrap();
                    ValidateBuySafe();
                    ValidateGiftCertificate();
                    ValidateSurcharge();
                    ValidatePaymentMethod(treatLikeInvoice);

                    // Card details are gathered before the customer step because all three
                    // QuickBooks customer routes receive them. The value is null when neither card
                    // import setting applies.
                    CreditCardInfo creditCardInfo = GetCreditCardInfo();

                    // A list ID left by an earlier Validate call on the same order means the
                    // customer was already resolved, so the QuickBooks lookup is not repeated.
                    // Routes that resolve a customer set this field.
                    if (_order.CustomerListId == null)
                    {
                        Log.Debug("[MS] Checking Customer");
                        ValidateCustomer(creditCardInfo);
                    }
                    else
                    {
                        Log.Debug("[MS] Checking Customer - skipping because order already has a Customer List ID [" +
                                  _order.CustomerListId + "] associated with it from a prior validation.");
                    }
                }
                catch (QuickbooksConfigurationException e)
                {
                    // When reached because ValidateBuySafe failed, the order ends up with two
                    // issues: buySAFE's own issue and this generic one.
                    Log.Error("[MS] Unexpected validation error with Order [" + _order.OrderId + "]", e);
                    AddIssue("An unknown issue has prevented this order from being validated.  Please notify BriroRen Support.", resolution: MappingIssue.Resolution.NotifyBriroRenSupport);
                }
            }
            catch (Exception e)
            {
                // Any other exception, including one from the connection or lookup calls, ends
                // validation with this generic issue. Checks that had not yet run add nothing, so
                // the list may under-report the order's problems.
                AddIssue(
                    "An unexpected exception occurred while running.  Contact BriroRen Support.");
                Log.Error("[MS] Error for Order [" + _order.OrderId + "]: " + e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                // Runs on every exit, including the early return for an order without items and
                // after either catch block.
                _merchant.DisconnectQuickBooks();
                Log.Debug("[MS] Finished Validation of Order [" + _order.OrderId + "]");
            }
            // Example: two unknown items plus unmapped terms leave three issues, so the result is
            // false. A run that adds nothing returns true only if the list was already empty.
            return _order.MappingIssues.Count == 0;
        }

        /// <summary>
        /// Checks one line item. First the item's class is checked when class import is on. Then,
        /// unless it is an ignored kit component, the item must exist in QuickBooks. After that
        /// come the group item components, the inventory site, and the merchant's item tax code
        /// override. Issues carry the item's reference OID so they can be tied back to the line.
        /// </summary>
        private void ValidateItem(RestOrderItem item)
        {
            Log.Debug("[MS] [" + item.ItemId + "] Item Start");

            if (_merchant.Settings.ImportClass && item.QbClass.IsNotNullOrEmpty())
            {
                // The item's class is upper-cased before the ClassList lookup, so "Retail" on the
                // item is looked up as "RETAIL".
                if (!_mapping.ClassList.ContainsKey(item.QbClass.NotNullToUpper()))
                {
                    AddIssue(
                        "Unable to import order because item [<strong>" + item.ItemId +
                        "</strong>] has a Quickbooks code [<strong>" + item.QbClass +
                        "</strong>] that was not found in your Quickbooks.", "Item", item.QbClass,
                        item.ItemReferenceOid.ToString(), MappingIssue.Resolution.AddQuickBooksCode);
                }
            }

            // The class check above still runs for kit components. This branch skips only the
            // existence, group, inventory site and tax override checks.
            if (_merchant.Settings.IgnoreKitComponentItems && item.KitComponent)
            {
                Log.Debug("[MS] [" + item.ItemId +
                          "] is a kit and Settings.IgnoreKitComponentItems = true.  Done checking this item.");
            }
            else
            {
                Log.Debug("[MS] Checking Item: Does [" + item.ItemId + "] exist in QuickBooks?");
                // Check that the item exists in QuickBooks.
                QuickbooksItem qbItem = GetItem(item.ItemId);
                if (qbItem == null)
                {
                    AddIssue(
                        "Unable to import order because item [<strong>" + item.ItemId +
                        "</strong>] is not configured in Quickbooks.  Inside of QuickBooks you need to configure item [<strong>" +
                        item.ItemId + "</strong>] to resolve this problem.  Please see the online Help.  The steps for this will depend on whether you track inventory or not.",
                        "Item", item.QbClass, item.ItemReferenceOid.ToString(),
                        MappingIssue.Resolution.CreateQuickBooksItem);
                }
                else
                {
                    Log.Debug("[MS] [" + item.ItemId + "] does exist in QuickBooks. Good.");

                    // For a group item, every component ListId must be present in
                    // ItemListByListId. Each missing component adds its own issue, naming the
                    // group and that ListId, so one group can produce several issues.
                    if (qbItem.IsGroupItem())
                    {
                        decimal sum = 0;
                        Log.DebugFormat("[MS] [{0}] is a GroupItem.  It contains {1} line items.", item.ItemId,
                            qbItem.GroupLineItems.Count);
                        foreach (QuickbooksGroupLineItem lineItem in qbItem.GroupLineItems)
                        {
                            if (_mapping.ItemListByListId.ContainsKey(lineItem.ListId))
                            {
                                QuickbooksItem realItem = _mapping.ItemListByListId[lineItem.ListId];
                                sum += item.Quantity*lineItem.Quantity*realItem.SalesPrice;
                            }
                            else
                            {
                                Log.Debug("[MS] [" + item.ItemId + "] Unable to load actual QuickBooks line item [" +
                                          lineItem.ListId + "]");
                                AddIssue(
                                    "Unable to import order because the group configuration on [" + qbItem.Name +
                                    "] is incorrect.  Within QuickBooks, the item has a line item [" + lineItem.ListId +
                                    "] that could not be retrieved.  Please check your QuickBooks item configuration.",
                                    "Item", null, item.ItemReferenceOid.ToString());
                            }
                        }
                    }

                    // Only items that carry an inventory site code are checked. The code must map
                    // to a list ID in InventorySites; otherwise the issue lists two alternative
                    // remedies as HTML.
                    if (item.InventorySiteCode != null)
                    {
                        string listID = _merchant.Mapping.InventorySites.Get(item.InventorySiteCode);
                        if (listID == null)
                            AddIssue(
                                "A distribution center [" + item.DistributionCenterCode +
                                "] has an inventory site [" + item.InventorySiteCode +
                                "] that was not found in QuickBooks.  You must either <br>1) remove the QuickBooks Code for Distribution Center [" +
                                item.DistributionCenterCode +
                                "] <ol><li>Navigate to Home &rarr; Configuration &rarr;  Checkout &rarr; Shipping &rarr; Distribution Centers</li><li>Edit the distribution center</li><li>Scroll to the bottom of the main tab</li><li>Remove the QuickBooks Code</li><li><strong>Re-download</strong> your orders.</li></ol> or <br>2) add [" +
                                item.InventorySiteCode +
                                "] as an Inventory Site in QuickBooks. <ol><li><span style='color:red'>Inventory Sites require QuickBooks <strong>Enterprise</strong>.</span></li><li>Turn on Inventory in Edit &rarr; Preferences &rarr; Company Preferences</li><li>Add the Inventory Site via Lists &rarr; Item Lists &rarr; Item (button) &rarr; New Item.</li></ol>",
                                "Item", item.InventorySiteCode, item.DistributionCenterCode,
                                MappingIssue.Resolution.CreateQuickBooksInventorySite);
                    }

                    // The override is a merchant setting, not an item property. When it is missing
                    // from TaxListByName, the same issue is added once for every item that reaches
                    // this point.
                    if (_merchant.Settings.ItemTaxCodeOverride.IsNotNullOrEmpty())
                    {
                        string taxCodeOverride = _merchant.Settings.ItemTaxCodeOverride;

                        if (taxCodeOverride.IsNotNullOrEmpty())
                        {
                            Log.Debug(
                                $"Validating Item Tax Code Override [{taxCodeOverride}], _mapping.TaxListByName.ContainsKey(taxCodeOverride.NotNull())=[{_mapping.TaxListByName.ContainsKey(taxCodeOverride.NotNull().ToUpper())}]");
                            if (!_mapping.TaxListByName.ContainsKey(taxCodeOverride.NotNull().ToUpper()))
                            {
                                AddIssue(
                                    "Your Dalbevik order settings specify an Item Tax Code Override of " +
                                    taxCodeOverride +
                                    ", but that tax code does not exist.  Please review your settings and make sure you have a valid tax code if you wish to override item tax codes.",
                                    "Item", null, null, MappingIssue.Resolution.CreateQuickBooksTaxAccountingCode);
                            }
                        }
                    }

                    Log.Debug("[MS] [" + item.ItemId + "] Item Finished");
                }
            }
        }

        /// <summary>
        /// Appends one MappingIssue to the order's own list. Mapping defaults to "General" and
        /// resolution to None. Positional callers supply qbCode before briroRenOid, so argument
        /// order matters. For example, ValidateSurcharge passes null as the code and the surcharge
        /// accounting code as the OID.
        /// </summary>
        private void AddIssue(string message, string mapping = "General", string qbCode = null,
            string briroRenOid = null, MappingIssue.Resolution resolution = MappingIssue.Resolution.None)
        {
            _order.MappingIssues.Add(new MappingIssue
            {
                Mapping = mapping,
                Message = message,
                QuickbooksCode = qbCode,
                BriroRenOid = briroRenOid,
                SuggestedResolution = resolution
            });
        }

        /// <summary>
        ///     Gets a quickbooks item by checking ItemByFullName, then ItemByName.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>Returns the QuickbooksItem or null.</returns>
        private QuickbooksItem GetItem(string name)
        {
            // Both lookups use the upper-cased name. For example, GetItem("buySAFE") searches
            // "BUYSAFE" in ItemByFullName and then in ItemByName. The result is null only when
            // neither lookup yields an item.
            return _mapping.ItemByFullName.Get(name.NotNullToUpper()) ??
                   _mapping.ItemByName.Get(name.NotNullToUpper());
        }

        /// <summary>
        ///     Makes sure that coupons that have such a predefined code exist.
        /// </summary>
        private void ValidateCouponAccountCodesExist()
        {
            // Stops at the first coupon whose accounting code does not resolve to an item. The
            // throw leaves the loop, so at most one coupon issue is added per run and later
            // coupons go unchecked. An unresolved empty code is attributed to Platforms.BriroRen;
            // a non-empty code missing from the item list is attributed to QuickBooks.
            try
            {
                if (_order?.Coupons != null)
                {
                    foreach (RestOrderCoupon coupon in _order.Coupons)
                    {
                        Log.Debug("[MS] Checking Coupon [" + coupon.CouponCode + "]");
                        // A coupon whose code resolves to an item passes, and the loop moves on to
                        // the next coupon.
                        if (GetItem(coupon.CouponAccountingCode) != null)
                        {
                            Log.Debug("[MS] Coupon [" + coupon.CouponCode +
                                      "] has no accounting code (which is fine).  So ignoring this coupon.");
                            continue;
                        }

                        if (coupon.CouponAccountingCode.IsNullOrEmpty())
                            throw new MissingCouponAccountingCodeException(coupon,
                                MissingCouponAccountingCodeException.Platforms.BriroRen);
                        throw new MissingCouponAccountingCodeException(coupon,
                            MissingCouponAccountingCodeException.Platforms.Quickbooks);
                    }
                }
            }
            catch (MissingCouponAccountingCodeException ex)
            {
                AddCouponIssue(ex);
            }
        }

        /// <summary>
        /// Maps the exception's Platform onto one of two messages and resolutions. An empty code
        /// points to configuring the coupon on the order side. An unknown code points to creating a
        /// discount item with that name in QuickBooks.
        /// </summary>
        private void AddCouponIssue(MissingCouponAccountingCodeException e)
        {
            if (e.Platform == MissingCouponAccountingCodeException.Platforms.BriroRen)
                AddIssue(
                    "Unable to import order because accounting code for discount [" + e.Coupon.CouponCode +
                    "] is not configured in BriroRen.  To fix this problem log in to BriroRen, go to Configuration &rarr; Checkout &rarr; Coupons, edit your Coupon and assign the QuickBooks code.  After you have edited the coupon, re-validate your orders.",
                    "Coupon", briroRenOid: e.Coupon.CouponCode,
                    resolution: MappingIssue.Resolution.CreateBriroRenCouponAccountingCode);
            else
                AddIssue(
                    "Unable to import order because Coupon [" + e.Coupon.CouponCode +
                    "] has a discount accounting code of [" + e.Coupon.CouponAccountingCode +
                    "] that is not configured in Quickbooks.  To fix this problem open QuickBooks, click on Lists &rarr; Item List and configure a new item of type discount with the name of " +
                    e.Coupon.CouponAccountingCode, "Coupon", e.Coupon.CouponAccountingCode, e.Coupon.CouponCode,
                    MappingIssue.Resolution.CreateQuickBooksCoupon);
        }

        /// <summary>
        ///     Makes sure that the shipping methods exist in QuickBooks and that one is
        ///     set if the order ships.
        /// </summary>
        private void ValidateShippingMethod()
        {
            // Two separate rules apply, each raising MissingShippingMethodException. A code that
            // is set must exist as an item. A missing code is allowed only when shipping minus its
            // discount is zero or less. Example: a total of 12.00 with a 12.00 discount nets 0.00
            // and passes without a code, while a 5.00 discount nets 7.00 and is reported. The
            // first throw skips the second rule.
            try
            {
                if (_order.ShippingMethodAccountingCode.IsNotNullOrEmpty() &&
                    GetItem(_order.ShippingMethodAccountingCode) == null)
                    throw new MissingShippingMethodException(_order.ShippingMethod,
                        _order.ShippingMethodAccountingCode,
                        MissingShippingMethodException.Platforms.Quickbooks);

                if (_order.ShippingMethodAccountingCode.IsNullOrEmpty() &&
                    _order.ShippingHandlingTotal - _order.ShippingHandlingTotalDiscount > 0.00m)
                    throw new MissingShippingMethodException(_order.ShippingMethod,
                        _order.ShippingMethodAccountingCode,
                        MissingShippingMethodException.Platforms.BriroRen);

                Log.Debug("[MS] Shipping Method [" + _order.ShippingMethod + "] appears okay.");
            }
            catch (MissingShippingMethodException e)
            {
                AddShippingMethodIssue(e);
            }
        }

        private void AddShippingMethodIssue(MissingShippingMethodException e)
        {
            // Chooses the message by Platform. The QuickBooks variant passes the code as qbCode
            // and the method name as the OID; the other passes only the method name.
            if (e.Platform == MissingShippingMethodException.Platforms.BriroRen)
                AddIssue(
                    "Unable to import order because no accounting code for shipping method [<strong>" +
                    e.ShippingMethod +
                    "</strong>] is configured in BriroRen. <ol><li>In BriroRen, go to Configuration &rarr; Checkout &rarr; Shipping &rarr; Methods.</li><li>Edit [<strong>" +
                    e.ShippingMethod +
                    "</strong>] &rarr; Other tab and provide a QuickBooks Code.</li><li>This code needs to reside in your QuickBooks within List &rarr; Item List so that DalbeVik can add it as a <strong>line item</strong>.</li><li>You may view and edit your QuickBooks Shipping Methods in QuickBooks via menus Lists &rarr; Item Lists.</li><li>Do <span style='color:red'>NOT</span> use the <strong>Ship Via</strong> lists under Lists &rarr; Customer and Vendor Profile Lists &rarr; Ship Via List as they do not allow for price overrides.</li><li>After updating your BriroRen shipping method, <strong>re-download</strong> your orders to bring down the updated information.</li></ol>",
                    "Shipping Method", briroRenOid: e.ShippingMethod,
                    resolution: MappingIssue.Resolution.CreateBriroRenShippingMethodAccountingCode);
            else
                AddIssue(
                    "Unable to import order because shipping method [<strong>" + e.ShippingMethod +
                    "</strong>] has a QuickBooks code [<strong>" + e.QuickbooksCode +
                    "</strong>] that is not configured in Quickbooks.  You may view and edit your QuickBooks Shipping Methods in QuickBooks via menus List &rarr; Item List.  The shipping method must be present in that list because DalbeVik adds shipping as a <strong>line item</strong> in order to specify precise shipping costs and tracking informtion.",
                    "Shipping Method", e.QuickbooksCode, e.ShippingMethod,
                    MappingIssue.Resolution.CreateQuickBooksShippingMethod);
        }

        private void ValidateSalesRepCode()
        {
            // Checked only when ImportSalesRep is on and the order carries a rep code. The code is
            // upper-cased and must be a SalesRepList key.
            if (_merchant.Settings.ImportSalesRep)
            {
                Log.Debug("[MS] Checking Sales Rep");
                if (_order.SalesRepCode.IsNotNullOrEmpty())
                {
                    // Check that the sales rep code exists in the QuickBooks system.
                    if (!_mapping.SalesRepList.ContainsKey(_order.SalesRepCode.NotNullToUpper()))
                        AddIssue(
                            "Unable to import order because sales rep [" + _order.SalesRepCode +
                            "] is not configured in Quickbooks.", "Sales Rep", _order.SalesRepCode,
                            _order.SalesRepCode, MappingIssue.Resolution.CreateQuickBooksSalesRep);
                }
                else
                {
                    Log.Debug("[MS] No Sales Rep associated with this order. [SKIPPING]");
                }
            }
            else
            {
                Log.Debug("[MS] Sales Rep: DalbeVik Setting ImportSalesRep is FALSE.  [SKIPPING]");
            }
        }

        /// <summary>
        ///     Make sure the customer defaults exist in QuickBooks.
        /// </summary>
        private void ValidateCustomerDefaults()
        {
            // Three merchant defaults are checked independently, each only when it is set:
            // customer terms against TermsList, customer type against CustomerTypeList, and sales
            // rep against SalesRepList. Each missing default adds its own issue, so up to three
            // may be added.
            Log.Debug("[MS] Checking Customer Defaults");
            if (_merchant.Settings.DefaultCustomerTerms.IsNotNullOrEmpty())
            {
                if (!_mapping.TermsList.ContainsKey(_merchant.Settings.DefaultCustomerTerms.NotNullToUpper()))
                {
                    string message =
                        "Unable to import because the Default Customer Terms <strong>" +
                        _merchant.Settings.DefaultCustomerTerms.NotNullToUpper() +
                        "</strong> is not configured in your QuickBooks.  Please configure this term under Lists &rarr; Customer & Vendor Profile Lists &rarr; Terms Lists in QuickBooks or remove this default from your DalbeVik settings.";
                    // The message is extended to show the merchant what exists. No terms adds a
                    // ZERO note; fewer than 20 appends the sorted keys in brackets; 20 or more
                    // appends nothing. Example: with keys NET 30 and COD, the message ends with "
                    // [COD] [NET 30]" followed by a line break.
                    if (_mapping.TermsList.Count == 0)
                    {
                        message += " You currently have ZERO terms configured in Quickbooks.";
                    }
                    else if (_mapping.TermsList.Count < 20)
                    {
                        message += " These are the terms you have in Quickbooks: ";
                        message = _mapping.TermsList.Keys.OrderBy(s => s)
                            .Aggregate(message, (current, term) => current + " [" + term + "]");
                        message += "<br>";
                    }
                    AddIssue(message, "Terms", briroRenOid: _merchant.Settings.DefaultCustomerTerms.NotNullToUpper(),
                        resolution: MappingIssue.Resolution.CreateQuickBooksTerms);
                }
                else
                {
                    Log.Debug("[MS] Found Default Customer Terms [" + _merchant.Settings.DefaultCustomerTerms +
                              "] in QuickBooks.  Terms appear okay.");
                }
            }
            else
            {
                Log.Debug("[MS] No default customer terms specified in DalbeVik settings. [SKIPPING]");
            }

            if (_merchant.Settings.DefaultCustomerType.IsNotNullOrEmpty())
            {
                // The customer type issue passes no resolution, so it keeps the default None,
                // unlike the terms and sales rep issues.
                if (!_mapping.CustomerTypeList.ContainsKey(_merchant.Settings.DefaultCustomerType.NotNullToUpper()))
                    AddIssue(
                        "Unable to import because the Default Customer Type <strong>" +
                        _merchant.Settings.DefaultCustomerType.NotNullToUpper() +
                        "</strong> is not configured in your QuickBooks.  Please configure this customer type in QuickBooks or remove this default from your DalbeVik settings.",
                        "Customer", briroRenOid: _merchant.Settings.DefaultCustomerType.NotNullToUpper());
                else
                    Log.Debug("[MS] Found Default Customer Type [" + _merchant.Settings.DefaultCustomerType +
                              "] in QuickBooks.  Customer Type appears okay.");
            }
            else
            {
                Log.Debug("[MS] No default customer type specified in DalbeVik settings. [SKIPPING]");
            }

            if (_merchant.Settings.DefaultSalesRep.IsNotNullOrEmpty())
            {
                if (!_mapping.SalesRepList.ContainsKey(_merchant.Settings.DefaultSalesRep.NotNullToUpper()))
                    AddIssue(
                        "Unable to import because the Default Customer Sales Rep <strong>" +
                        _merchant.Settings.DefaultSalesRep.NotNullToUpper() +
                        "</strong> is not configured in your QuickBooks.  Please configure this sales rep under Lists &rarr; Customer & Vendor Profile Lists &rarr; Sales Rep List in QuickBooks or remove this default from your DalbeVik settings.",
                        "Sales Rep", briroRenOid: _merchant.Settings.DefaultSalesRep.NotNullToUpper(),
                        resolution: MappingIssue.Resolution.CreateQuickBooksSalesRep);
                else
                    Log.Debug("[MS] Found Default Customer Terms [" + _merchant.Settings.DefaultCustomerTerms +
                              "] in QuickBooks.  Terms appear okay.");
            }
            else
            {
                Log.Debug("[MS] No default customer terms specified in DalbeVik settings. [SKIPPING]");
            }
        }

        private void ValidateTerms()
        {
            // ImportTerms chooses the source: when it is on, the order's own terms are checked;
            // otherwise the DefaultInvoiceTerms setting is. An empty value skips the check.
            // Example: with ImportTerms off and DefaultInvoiceTerms "Net 30", the lookup key is
            // "NET 30".
            string terms = _merchant.Settings.ImportTerms ? _order.Terms : _merchant.Settings.DefaultInvoiceTerms;
            if (terms.IsNotNullOrEmpty())
            {
                if (!_mapping.TermsList.ContainsKey(terms.NotNullToUpper()))
                    AddIssue(
                        "Unable to import because the terms " + terms.NotNullToUpper() +
                        ".  They are not configured in your QuickBooks.  Please configure this term under Lists &rarr; Customer & Vendor Profile Lists &rarr; Terms Lists in QuickBooks.",
                        "Terms", briroRenOid: terms.NotNullToUpper(), resolution: MappingIssue.Resolution.CreateQuickBooksTerms);
                else
                    Log.Debug("[MS] Found Terms [" + terms + "] in QuickBooks.  Terms appear okay.");
            }
            else
            {
                Log.Debug("[MS] There were no terms associated with this order, nor any default terms in the DalbeVik settings. [SKIPPING]");
            }
        }

        private void ValidateClass()
        {
            // Three class sources share ClassList: the order's class when ImportClass is on, the
            // screen branding theme code, and the store front. Each is upper-cased before lookup.
            if (_merchant.Settings.ImportClass)
            {
                if (_order.QbClass.IsNotNullOrEmpty())
                {
                    Log.Debug("[MS] Checking QuickBooks class [" + _order.QbClass + "] to see if it exists in QuickBooks.");
                    if (!_mapping.ClassList.ContainsKey(_order.QbClass.NotNullToUpper()))
                        AddIssue("Unable to import order because this class: [" + _order.QbClass +
                                 "] is not configured in Quickbooks.", "General", _order.QbClass);
                    else
                        Log.Debug("[MS] QuickBooks class [" + _order.QbClass + "] exists in QuickBooks.  Class appears okay.");
                }
                else
                {
                    Log.Debug("[MS] No QuickBooks class associated with this order.  [SKIPPING]");
                }
            }
            else
            {
                Log.Debug("[MS] DalbeVik Settings ImportClass is FALSE. [SKIPPING]");
            }

            // The branding and store front settings may not both be on. When they are, one issue
            // is added and neither code is looked up, so that issue must be resolved first.
            if (_merchant.Settings.SbtToOrderClass && _merchant.Settings.StoreFrontToOrderClass)
            {
                AddIssue(
                    "In your DalbeVik Settings, you have both <strong>Map Screen Branding to QuickBooks Order Class (Legacy Only)</strong>and <strong>Map StoreFront to QuickBooks Order Class</strong> checked.  Only one may be selected at once.",
                    "General", _order.QbClass);
            }
            else
            {
                if (_merchant.Settings.SbtToOrderClass && _order.ScreenBrandingThemeCode.IsNotNullOrEmpty())
                {
                    if (!_mapping.ClassList.ContainsKey(_order.ScreenBrandingThemeCode.NotNullToUpper()))
                        AddIssue(
                            "Unable to import order because this Screen Branding Theme Code: [" +
                            _order.ScreenBrandingThemeCode +
                            "] is not configured in Quickbooks as a Class.You have two options:<ol><li>In the program's settings, turn off <strong>Map Screen Branding to QuickBooks Order Class (Legacy Only)</strong></li><li>Create the Class in QuickBooks.<ol><li>Turn on Classes with QuickBooks first.</li><li>Edit &rarr; Preferences &rarr; Accounting &rarr; Company Preferences &rarr; Use class tracking for transactions.</li><li>Create the Class next.</li><li>Navigate to Lists &rarr; Class List &rarr; New</li></ol></li></ol>",
                            "General", _order.ScreenBrandingThemeCode);
                    else
                        Log.Debug("[MS] QuickBooks class for SBT [" + _order.ScreenBrandingThemeCode +
                                  "] exists in QuickBooks.  Class appears okay.");
                }
                else
                {
                    Log.Debug("[MS] DalbeVik Settings SbtToOrderClass is FALSE or No SBT [" +
                              _order.ScreenBrandingThemeCode + "]. [SKIPPING]");
                }

                if (_merchant.Settings.StoreFrontToOrderClass && _order.StoreFront.IsNotNullOrEmpty())
                {
                    if (!_mapping.ClassList.ContainsKey(_order.StoreFront.NotNullToUpper()))
                        AddIssue(
                            "Unable to import order because this StoreFront: [" + _order.StoreFront +
                            "] is not configured in Quickbooks as a Class.You have two options:<ol><li>In the program's settings, turn off <strong>Map StoreFront to QuickBooks Order Class</strong></li><li>Create the Class in QuickBooks.<ol><li>Turn on Classes with QuickBooks first.</li><li>Edit &rarr; Preferences &rarr; Accounting &rarr; Company Preferences &rarr; Use class tracking for transactions.</li><li>Create the Class next.</li><li>Navigate to Lists &rarr; Class List &rarr; New</li></ol></li></ol>",
                            "General", _order.StoreFront);
                    else
                        Log.Debug("[MS] QuickBooks class for StoreFront [" + _order.StoreFront +
                                  "] exists in QuickBooks.  Class appears okay.");
                }
                else
                {
                    Log.Debug("[MS] DalbeVik Settings StoreFrontToOrderClass is FALSE or No StoreFront [" +
                              _order.StoreFront + "]. [SKIPPING]");
                }
            }
        }

        private void ValidateGiftCharge()
        {
            // Only a positive gift charge is checked. An empty accounting code and a code missing
            // from the item list produce different resolutions, separating an order-side setup gap
            // from a missing QuickBooks item.
            if (_order.GiftCharge > 0m)
            {
                Log.DebugFormat("[MS] Gift Charge of [{0}] found.  Checking for Gift Charge accounting code.",
                    _order.GiftCharge);
                if (_order.GiftChargeAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        "Unable to import order because it contains a gift charge and no QuickBooks code to account for this charge.",
                        "Gift Service", resolution: MappingIssue.Resolution.CreateBriroRenGiftCharge);
                else if (GetItem(_order.GiftChargeAccountingCode) == null)
                    AddIssue(
                        "Unable to import order because this code: [" + _order.GiftChargeAccountingCode +
                        "] is not configured in Quickbooks.", "Gift Service", _order.GiftChargeAccountingCode,
                        resolution: MappingIssue.Resolution.CreateQuickBooksGiftCharge);
                else
                    Log.Debug("[MS] Gift Charge accounting code [" + _order.GiftChargeAccountingCode +
                              "] exists in QuickBooks.  Gift Charge appears okay.");
            }
            else
            {
                Log.Debug("[MS] No Gift Charge associated with this order. [SKIPPING]");
            }
        }

        private void ValidateGiftWrap()
        {
            // Triggered by a non-empty wrap title rather than by an amount, so a wrap title with
            // no cost still needs a resolvable accounting code.
            if (BriroRenExtensions.IsNotEmpty(_order.GiftWrapTitle))
            {
                Log.Debug("[MS] Gift Wrap [" + _order.GiftWrapTitle +
                          "] associated with this order.  Checking Gift Wrap accounting code.");
                if (_order.GiftWrapAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        "Unable to import order because it contains a gift wrap title and no QuickBooks code to account it.",
                        "Gift Wrap", resolution: MappingIssue.Resolution.CreateBriroRenGiftWrap);
                else if (GetItem(_order.GiftWrapAccountingCode) == null)
                    AddIssue(
                        "Unable to import order because this code: [" + _order.GiftWrapAccountingCode +
                        "] is not configured in Quickbooks.", "Gift Wrap", _order.GiftWrapAccountingCode,
                        resolution: MappingIssue.Resolution.CreateQuickBooksGiftWrap);
                else
                    Log.Debug("[MS] Gift Wrap accounting code [" + _order.GiftWrapAccountingCode +
                              "] exists in QuickBooks.  Gift Wrap appears okay.");
            }
            else
            {
                Log.Debug("[MS] No Gift Wrap associated with this order. [SKIPPING]");
            }
        }

        private void ValidateBuySafe()
        {
            // Whenever the bond cost is positive, an item named buySAFE must exist, matched
            // upper-cased. Unlike the other checks, this one throws after adding its issue.
            // Validate catches the throw, adds a second generic issue, and skips every check that
            // follows this one.
            if (_order.BuysafeBondCost > 0m)
            {
                Log.DebugFormat("[MS] buySAFE code of [{0}] on this order.  Checking for buySAFE item in QuickBooks",
                    _order.BuysafeBondCost);
                if (GetItem("buySAFE") == null)
                {
                    const string message =
                        "Unable to import order because buySAFE is not configured in the Quickbooks item list.  To fix this problem you need to create an item within your QuickBooks with the name of \"buySAFE\".";
                    AddIssue(message, "buySAFE", resolution: MappingIssue.Resolution.CreateQuickBooksBuySafe);
                    throw new QuickbooksConfigurationException(message);
                }
                Log.Debug("[MS] buySAFE code exists in QuickBooks.  buySAFE appears okay.");
            }
            else
            {
                Log.Debug("[MS] No buySAFE associated with this order. [SKIPPING]");
            }
        }

        private void ValidateGiftCertificate()
        {
            // Any non-null gift certificate code, even an empty one, requires an item named "Gift
            // Certificate" in the item list.
            if (_order.GiftCertificateCode != null)
            {
                Log.Debug("[MS] Gift Certificate code [" + _order.GiftCertificateCode +
                          "] associated with order.  Checking for 'Gift Certificate' item in QuickBooks.");
                if (GetItem("Gift Certificate") == null)
                {
                    AddIssue(
                        "Unable to import order because \"Gift Certificate\" item is not configured in the Quickbooks item list.",
                        "Gift Certificate", resolution: MappingIssue.Resolution.CreateQuickBooksGiftCertificate);
                }
                else
                {
                    Log.Debug("[MS] 'Gift Certificate' item exists in QuickBooks.  Gift Certificate appears okay.");
                }
            }
            else
            {
                Log.Debug("[MS] No Gift Certificate associated with this order. [SKIPPING]");
            }
        }

        private void ValidateSurcharge()
        {
            // Follows the gift charge pattern, except that the unknown-code issue passes null as
            // qbCode and the accounting code as the OID.
            if (_order.Surcharge > 0m)
            {
                Log.DebugFormat(
                    "[MS] Surcharge of [{0}] associated with this order.  Checking Surcharge accounting code.",
                    _order.Surcharge);
                if (_order.SurchargeAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        "Unable to import order because it contains a surcharge and no QuickBooks code to account for this charge.",
                        "Surcharge", resolution: MappingIssue.Resolution.CreateBriroRenSurcharge);
                else if (GetItem(_order.SurchargeAccountingCode) == null)
                    AddIssue(
                        "Unable to import order because it contains a surcharge and the QuickBooks code associated with it [" +
                        _order.SurchargeAccountingCode + "] was not found in QuickBooks.", "Surcharge", null,
                        _order.SurchargeAccountingCode, MappingIssue.Resolution.CreateQuickBooksSurcharge);
                else
                    Log.Debug("[MS] Surcharge accounting code [" + _order.SurchargeAccountingCode +
                              "] exists in QuickBooks. Surcharge appears okay.");
            }
            else
            {
                Log.Debug("[MS] No Surcharge associated with this order. [SKIPPING]");
            }
        }

        private void ValidatePaymentMethod(bool treatLikeInvoice)
        {
            Log.Debug("[MS] Checking Payment Method - Start");
            // One branch is chosen by payment type. A gift certificate needs a GIFT CARD payment
            // method, and CASH needs a CASH payment method. Everything else goes through the COD
            // term, accounting code and deposit account checks. The first two branches never reach
            // the deposit account checks.
            if (_order.IsGiftCertificate())
            {
                if (!_mapping.PaymentMethodList.ContainsKey("GIFT CARD"))
                    AddIssue(
                        "Unable to import order. This order was paid for with a gift certificate.  <strong>Gift Card</strong> Payment Method is not defined as a term in your QuickBooks Invoice configuration.  Please add a payment method with both name as <strong>Gift Card</strong> and type as <strong>Gift Card</strong> as well.",
                        "Payment", "GIFT CARD", resolution: MappingIssue.Resolution.CreateQuickBooksPayment);
                else
                    Log.Debug("[MS] Payment Method was GIFT CARD and it exists in QuickBooks.  Payment Method is Good.");
            }
            else if (BriroRenExtensions.EqualsIgnoreCase("CASH", _order.PaymentMethod))
            {
                if (!_mapping.PaymentMethodList.ContainsKey("CASH"))
                    AddIssue(
                        "Unable to import order. <strong>CASH</strong> Payment Method is not defined as a term in your QuickBooks Invoice configuration.  Please add a Cash payment type named CASH.",
                        "Payment", "CASH", resolution: MappingIssue.Resolution.CreateQuickBooksPayment);
                else
                    Log.Debug("[MS] Payment Method was CASH and it exists in QuickBooks.  Payment Method is Good.");
            }
            else
            {
                // COD is checked against TermsList, not PaymentMethodList, and only the literal
                // key "COD" is accepted.
                if (BriroRenExtensions.EqualsIgnoreCase("COD", _order.PaymentMethod))
                {
                    if (!_mapping.TermsList.ContainsKey("COD"))
                    {
                        AddIssue(
                            "Unable to import order COD is not defined as a term in your QuickBooks Invoice configuration.",
                            "Payment", "COD", resolution: MappingIssue.Resolution.CreateQuickBooksCodTerm);
                    }
                }

                // The accounting code is required only when the order is not treated as an
                // invoice, as decided in Validate from the purchase order, COD and ImportAsInvoice
                // conditions.
                if (!treatLikeInvoice)
                {
                    if (_order.PaymentMethodAccountingCode.IsNullOrEmpty())
                    {
                        Log.Debug("[MS] No PaymentMethodAccountingCode, checking for implicit matches of card types.");
                        // This local variable feeds only the issue text. For credit cards the card
                        // type is appended, for example "Credit Card/Visa".
                        string paymentMethod = _order.PaymentMethod;
                        if (BriroRenExtensions.EqualsIgnoreCase("Credit Card", _order.PaymentMethod))
                        {
                            paymentMethod = paymentMethod + "/" + _order.CardType;
                        }

                        // Fallback mapping: a credit card order without an accounting code passes
                        // when its upper-cased card type is itself a payment method name. Example:
                        // CardType "Visa" with a VISA entry writes "VISA" into
                        // PaymentMethodAccountingCode on the order itself, and no issue is added.
                        if (BriroRenExtensions.EqualsIgnoreCase("Credit Card", _order.PaymentMethod) &&
                            _mapping.PaymentMethodList.ContainsKey(_order.CardType.NotNullToUpper()))
                        {
                            _order.PaymentMethodAccountingCode = _order.CardType.ToUpper();
                        }
                        else
                        {
                            AddIssue(
                                "Unable to import order because it contains a Payment Method [" + paymentMethod +
                                "] with no QuickBooks Code.  Map payment methods by <ol><li>Gather them from QuickBooks<br>(Lists &rarr; Customer and Vendor Profile List &rarr; Payment Method List)</li><li>Input them into BriroRen<br>(Configuration &rarr; Checkout &rarr; Payment Methods &rarr; Credit Card)</li>  <li>Re-<strong>import</strong> your orders (not just re-validate -- <strong style='color:red'>do a full re-import</strong>) so orders download with the appropriate mapping.</li></ol>",
                                "Payment Method", null, _order.PaymentMethodAccountingCode,
                                MappingIssue.Resolution.CreateQuickBooksPayment);
                        }
                    }
                    else if (!_mapping.PaymentMethodList.ContainsKey(_order.PaymentMethodAccountingCode.NotNullToUpper()))
                    {
                        AddIssue(
                            "Unable to import order because it contains a Payment Method [" + _order.PaymentMethod +
                            "] (mapped to QBCode=[" + _order.PaymentMethodAccountingCode +
                            "] that was not found in QuickBooks (Lists &rarr; Customer and Vendor Profile List &rarr; Payment Method List).",
                            "Payment Method", null, _order.PaymentMethodAccountingCode,
                            MappingIssue.Resolution.CreateQuickBooksPayment);
                    }
                }

                // The order's own deposit account and the merchant's DepositToAccount setting are
                // checked independently, so each can add its own issue.
                if (!_order.PaymentMethodDepositToAccount.IsNullOrEmpty())
                {
                    if (!_mapping.AccountList.ContainsKey(_order.PaymentMethodDepositToAccount.NotNullToUpper()))
                    {
                        AddIssue(
                            "Unable to import order because the 'Deposit to Account' of [" +
                            _order.PaymentMethodDepositToAccount + "] was not found in QuickBooks.",
                            "Payment Method", null, _order.PaymentMethodDepositToAccount,
                            MappingIssue.Resolution.CreateQuickBooksDepositAccount);
                    }
                }

                if (_merchant.Settings.DepositToAccount.IsNotNullOrEmpty())
                {
                    if (!_mapping.AccountList.ContainsKey(_merchant.Settings.DepositToAccount.NotNullToUpper()))
                    {
                        AddIssue(
                            "Unable to import order because your settings specify 'Deposit to Account' of [" +
                            _merchant.Settings.DepositToAccount + "] which was not found in QuickBooks.",
                            "Payment Method", null, _merchant.Settings.DepositToAccount,
                            MappingIssue.Resolution.CreateQuickBooksDepositAccount);
                    }
                }

                Log.Debug("[MS] Checking Payment Method - Finish");
            }
        }

        private void ValidateTax()
        {
            // Stage one runs only when the order has tax but no legacy tax code. Each jurisdiction
            // with a positive rate and no accounting code adds its own issue. Example: with tax
            // 5.00, a state rate of 0.06 without a state code, and a county rate of 0.01 with a
            // code, only the state is reported.
            if (_order.Tax > 0m && _legacyTaxQuickbooksCode.IsNullOrEmpty())
            {
                if (_order.TaxRateCounty > 0m && _order.TaxCountyAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        string.Format(
                            "This order contains tax, and the County [<strong>{0}</strong>] has a non-zero tax rate of [<strong>{1}</strong>] but no QuickBooks code.<ol>",
                            _order.TaxCounty, _order.TaxRateCounty) +
                        "<li>Login to secure.briroren.com</li><li>Navigate to Configuration &rarr; Checkout &rarr; Sales Tax</li><li>Drill down (usually done by clicking the appropriate Edit button) to this county</li><li>Edit the county and provide a Quickbooks Tax Code</li><li>Ensure this code also exists in your QuickBooks.</li><li><strong style='color:red'>Re-download</strong> your orders to bring this tax code mapping down to DalbeVik</li><li>Re-run your validations</li></ol>",
                        "Tax", null, _legacyTaxQuickbooksCode, MappingIssue.Resolution.CreateBriroRenTaxCode);

                if (_order.TaxRateCountry > 0m && _order.TaxCountryAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        string.Format(
                            "This order contains tax, and the Country [<strong>{0}</strong>] has a non-zero tax rate of [<strong>{1}</strong>] but no QuickBooks code.<ol>",
                            BriroRenExtensions.Coalasce(_order.ShipToCountry, _order.BillToCountry),
                            _order.TaxRateCountry) +
                        "<li>Login to secure.briroren.com</li><li>Navigate to Configuration &rarr; Checkout &rarr; Sales Tax</li><li>Edit this country and provide a Quickbooks Tax Code</li><li>Ensure this code also exists in your QuickBooks.</li><li><strong style='color:red'>Re-download</strong> your orders to bring this tax code mapping down to DalbeVik</li><li>Re-run your validations</li></ol>",
                        "Tax", null, _legacyTaxQuickbooksCode, MappingIssue.Resolution.CreateBriroRenTaxCode);

                if (_order.TaxRateState > 0m && _order.TaxStateAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        string.Format(
                            "This order contains tax, and the State [<strong>{0}</strong>] has a non-zero tax rate of [<strong>{1}</strong>] but no QuickBooks code.<ol>",
                            BriroRenExtensions.Coalasce(_order.ShipToState, _order.BillToState),
                            _order.TaxRateState) +
                        "<li>Login to secure.briroren.com</li><li>Navigate to Configuration &rarr; Checkout &rarr; Sales Tax</li><li>Drill down (usually done by clicking the appropriate Edit button) to this state</li><li>Edit the state and provide a Quickbooks Tax Code</li><li>Ensure this code also exists in your QuickBooks.</li><li><strong style='color:red'>Re-download</strong> your orders to bring this tax code mapping down to DalbeVik</li><li>Re-run your validations</li></ol>",
                        "Tax", null, _legacyTaxQuickbooksCode, MappingIssue.Resolution.CreateBriroRenTaxCode);

                if (_order.TaxRateCity > 0m && _order.TaxCityAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        string.Format(
                            "This order contains tax, and the City [<strong>{0}</strong>] has a non-zero tax rate of [<strong>{1}</strong>] but no QuickBooks code.<ol>",
                            BriroRenExtensions.Coalasce(_order.ShipToCity, _order.BillToCity),
                            _order.TaxRateCity) +
                        "<li>Login to secure.briroren.com</li><li>Navigate to Configuration &rarr; Checkout &rarr; Sales Tax</li><li>Drill down (usually done by clicking the appropriate Edit button) to this city</li><li>Edit the city and provide a Quickbooks Tax Code</li><li>Ensure this code also exists in your QuickBooks.</li><li><strong style='color:red'>Re-download</strong> your orders to bring this tax code mapping down to DalbeVik</li><li>Re-run your validations</li></ol>",
                        "Tax", null, _legacyTaxQuickbooksCode, MappingIssue.Resolution.CreateBriroRenTaxCode);

                if (_order.TaxRatePostalCode > 0m && _order.TaxPostalCodeAccountingCode.IsNullOrEmpty())
                    AddIssue(
                        string.Format(
                            "This order contains tax, and the Postal Code [<strong>{0}</strong>] has a non-zero tax rate of [<strong>{1}</strong>] but no QuickBooks code.<ol>",
                            BriroRenExtensions.Coalasce(_order.ShipToZip, _order.BillToZip),
                            _order.TaxRatePostalCode) +
                        "<li>Login to secure.briroren.com</li><li>Navigate to Configuration &rarr; Checkout &rarr; Sales Tax</li><li>Drill down (usually done by clicking the appropriate Edit button) to this postal code</li><li>Edit the postal code and provide a Quickbooks Tax Code</li><li>Ensure this code also exists in your QuickBooks.</li><li><strong style='color:red'>Re-download</strong> your orders to bring this tax code mapping down to DalbeVik</li><li>Re-run your validations</li></ol>",
                        "Tax", null, _legacyTaxQuickbooksCode, MappingIssue.Resolution.CreateBriroRenTaxCode);
            }

            Log.DebugFormat("Validating Tax Code [{0}], _legacyTaxQuickbooksCode.IsNotNullOrEmpty()=[{1}]",
                _legacyTaxQuickbooksCode, _legacyTaxQuickbooksCode.IsNotNullOrEmpty());
            Log.DebugFormat(
                "Validating Tax Code [{0}], _mapping.TaxListByName.ContainsKey(_legacyTaxQuickbooksCode.NotNull())=[{1}]",
                _legacyTaxQuickbooksCode,
                _mapping.TaxListByName.ContainsKey(_legacyTaxQuickbooksCode.NotNull().ToUpper()));
            Log.DebugFormat("Validating Tax Code [{0}], _merchant.Settings.CanadianVersion=[{1}]",
                _legacyTaxQuickbooksCode, _merchant.Settings.CanadianVersion);

            // Stage two applies at most one check, in priority order. First, the AVATAX item is
            // missing while UseAvatax is on. Second, a legacy code is absent from TaxListByName,
            // which is skipped for the Canadian version. Third, multiple rates without the legacy
            // method require a sales tax group.
            if (_merchant.Settings.UseAvatax && _avataxListID.IsNullOrEmpty())
            {
                AddIssue(
                    "Unable to import order: tax accounting code [AVATAX] was not found in QuickBooks, and you have <strong>Use AvaTax</strong> checked in your configuration.",
                    "Tax", null, _legacyTaxQuickbooksCode, MappingIssue.Resolution.ReviewAvaTaxSetup);
            }
            else if (_legacyTaxQuickbooksCode.IsNotNullOrEmpty() &&
                     !_mapping.TaxListByName.ContainsKey(_legacyTaxQuickbooksCode.NotNull().ToUpper()) &&
                     !_merchant.Settings.CanadianVersion)
            {
                AddIssue(
                    "Unable to import order: tax accounting code [" + _legacyTaxQuickbooksCode +
                    "] was not found in QuickBooks.", "Tax", null, _legacyTaxQuickbooksCode,
                    MappingIssue.Resolution.CreateQuickBooksTaxAccountingCode);
            }
            else if (!_merchant.Settings.UseLegacyTaxCodeMethod && _order.HasMultipleTaxRates())
            {
                // The group name is derived from the taxed jurisdictions. If a group with that
                // name already exists in QuickBooks, the check is satisfied and the method
                // returns.
                string taxGroupName = FormatTaxGroupName(_order);
                SalesTaxGroupVo taxGroup =
                    ItemSalesTaxGroupQuery.DoItemSalesTaxGroupQueryByName(_merchant.Quickbooks.SessionManager, taxGroupName);
                if (taxGroup != null) return;

                // Adds a sales tax group in QuickBooks during validation. Its members are the list
                // IDs gathered from the same jurisdictions, in the same order used for the name.
                IEnumerable<string> taxItems = CollectTaxItemsInTaxGroup();
                Log.Debug("ValidateTax: Creating Tax Group [" + taxGroupName + "] for this order.");
                string taxGroupListID =
                    ItemSalesTaxGroupAdd.DoItemSalesTaxGroupAdd(_merchant.Quickbooks.SessionManager, taxGroupName, taxItems);
                Log.Debug("ValidateTax: Creating Tax Group [" + taxGroupName + "] returned this List ID: [" +
                          taxGroupListID + "].");
                // A null list ID from the add call leads to an issue. The issue lists each taxed
                // jurisdiction's code so the group can be built by hand in the order shown.
                if (taxGroupListID == null)
                {
                    string message =
                        "This order has multiple tax jurisdictions.  You need a QuickBooks <strong>Sales Tax Group</strong> that contains the following:<ol>";
                    if (_order.TaxCountryAccountingCode.IsNotNullOrEmpty() && _order.TaxRateCountry > 0.0m)
                        message = message + "<li>Country Tax Code [" + _order.TaxCountryAccountingCode + "]</li>";
                    if (_order.TaxStateAccountingCode.IsNotNullOrEmpty() && _order.TaxRateState > 0.0m)
                        message = message + "<li>State Tax Code [" + _order.TaxStateAccountingCode + "]</li>";
                    if (_order.TaxCountyAccountingCode.IsNotNullOrEmpty() && _order.TaxRateCounty > 0.0m)
                        message = message + "<li>County Tax Code [" + _order.TaxCountyAccountingCode + "]</li>";
                    if (_order.TaxCityAccountingCode.IsNotNullOrEmpty() && _order.TaxRateCity > 0.0m)
                        message = message + "<li>City Tax Code [" + _order.TaxCityAccountingCode + "]</li>";
                    if (_order.TaxPostalCodeAccountingCode.IsNotNullOrEmpty() && _order.TaxRatePostalCode > 0.0m)
                        message = message + "<li>Postal Code Tax Code [" + _order.TaxPostalCodeAccountingCode + "]</li>";
                    message +=
                        "</ol>  To create a Sales Tax Group in QuickBooks, use Lists &rarr; Item List &rarr; Item (button) &rarr; New Item.  When the New Item dialog displays, choose a Type of <strong>Sales Tax Group</strong>.  DalbeVik tried to create this Tax Group automatically, but something went wrong.";
                    AddIssue(message, resolution: MappingIssue.Resolution.CreateQuickBooksTaxGroup);
                }
            }
        }

        /// <summary>
        /// Can be called without Validate because the constructor sets _legacyTaxQuickbooksCode.
        /// With no tax code, it returns ZeroTaxListId, or null for the Canadian version. Otherwise
        /// it upper-cases the code and returns whatever TaxListByName yields for it.
        /// </summary>
        public string LookupLegacyTaxListID()
        {
            string listID = null;
            if (_legacyTaxQuickbooksCode.IsNullOrEmpty())
            {
                if (!_merchant.Settings.CanadianVersion)
                {
                    listID = _mapping.ZeroTaxListId;
                    Log.Debug("[MS] Get Item Sales Tax Ref List ID: Using ZeroTaxListId [" + _mapping.ZeroTaxListId +
                              "] because there was no tax code associated with this order.");
                }
            }
            else
            {
                listID = _mapping.TaxListByName.Get(_legacyTaxQuickbooksCode.NotNull().ToUpper());
                Log.Debug("[MS] Get Item Sales Tax Ref List ID: Using [" + listID +
                          "] found in tax lookup table for tax code [" + _legacyTaxQuickbooksCode + "].");
            }
            return listID;
        }

        /// <summary>
        /// Returns the list IDs of jurisdictions that have both a code and a positive rate, in
        /// country, state, county, city, postal code order. This matches FormatTaxGroupName and the
        /// issue text in ValidateTax. Example: with only state and city taxed, it returns two
        /// entries, state first.
        /// </summary>
        private IEnumerable<string> CollectTaxItemsInTaxGroup()
        {
            List<string> taxItems = new List<string>();
            if (_order.TaxCountryAccountingCode.IsNotNullOrEmpty() && _order.TaxRateCountry > 0.0m)
            {
                taxItems.Add(_mapping.TaxListByName.Get(_order.TaxCountryAccountingCode.ToUpper()));
            }
            if (_order.TaxStateAccountingCode.IsNotNullOrEmpty() && _order.TaxRateState > 0.0m)
            {
                taxItems.Add(_mapping.TaxListByName.Get(_order.TaxStateAccountingCode.ToUpper()));
            }
            if (_order.TaxCountyAccountingCode.IsNotNullOrEmpty() && _order.TaxRateCounty > 0.0m)
            {
                taxItems.Add(_mapping.TaxListByName.Get(_order.TaxCountyAccountingCode.ToUpper()));
            }
            if (_order.TaxCityAccountingCode.IsNotNullOrEmpty() && _order.TaxRateCity > 0.0m)
            {
                taxItems.Add(_mapping.TaxListByName.Get(_order.TaxCityAccountingCode.ToUpper()));
            }
            if (_order.TaxPostalCodeAccountingCode.IsNotNullOrEmpty() && _order.TaxRatePostalCode > 0.0m)
            {
                taxItems.Add(_mapping.TaxListByName.Get(_order.TaxPostalCodeAccountingCode.ToUpper()));
            }
            return taxItems;
        }

        /// <summary>
        /// Joins the place names of taxed jurisdictions with "+", passing ship-to before bill-to to
        /// Coalasce, except for the county, which uses TaxCounty. Example: if ToTitleCase yields
        /// Ohio, Franklin and Columbus for taxed state, county and city, the name is
        /// "Ohio+Franklin+Columbus". An order with no taxed jurisdiction yields an empty name.
        /// </summary>
        public static string FormatTaxGroupName(RestOrder order)
        {
            string name = "";
            if (order.TaxCountryAccountingCode.IsNotNullOrEmpty() && order.TaxRateCountry > 0.0m)
            {
                name = BriroRenExtensions.ToTitleCase(BriroRenExtensions.Coalasce(order.ShipToCountry, order.BillToCountry));
            }
            if (order.TaxStateAccountingCode.IsNotNullOrEmpty() && order.TaxRateState > 0.0m)
            {
                name = name + (name.Length > 0 ? "+" : "") +
                       BriroRenExtensions.ToTitleCase(BriroRenExtensions.Coalasce(order.ShipToState, order.BillToState));
            }
            if (order.TaxCountyAccountingCode.IsNotNullOrEmpty() && order.TaxRateCounty > 0.0m)
            {
                name = name + (name.Length > 0 ? "+" : "") + BriroRenExtensions.ToTitleCase(order.TaxCounty);
            }
            if (order.TaxCityAccountingCode.IsNotNullOrEmpty() && order.TaxRateCity > 0.0m)
            {
                name = name + (name.Length > 0 ? "+" : "") +
                       BriroRenExtensions.ToTitleCase(BriroRenExtensions.Coalasce(order.ShipToCity, order.BillToCity));
            }
            if (order.TaxPostalCodeAccountingCode.IsNotNullOrEmpty() && order.TaxRatePostalCode > 0.0m)
            {
                name = name + (name.Length > 0 ? "+" : "") +
                       BriroRenExtensions.ToTitleCase(BriroRenExtensions.Coalasce(order.ShipToZip, order.BillToZip));
            }
            name = name.Trim();
            // The name is cut to its first 31 characters. Example: a 40-character name keeps
            // characters 0 to 30, so two long names sharing those characters map to the same
            // group.
            if (name.Length > 31)
            {
                name = name.Substring(0, 31);
            }
            return name;
        }

        private void ValidateCustomer(ICreditCardInformation creditCardInfo)
        {
            // Checks the profile's class first, then resolves the customer by one of four routes.
            // The profile's QuickBooks code comes first; otherwise by company when
            // ImportCustomerInformationByCompany is on and a company is present; otherwise the
            // import-as customer; otherwise normal matching. Routes that resolve a customer set
            // CustomerListId on the order.
            if (_order.CustomerProfile?.QbClass.IsNotNullOrEmpty() == true)
            {
                Log.Debug("[MS] Checking QuickBooks class [" + _order.CustomerProfile.QbClass +
                          "] to see if it exists in QuickBooks.");
                if (!_mapping.ClassList.ContainsKey(_order.CustomerProfile.QbClass.NotNullToUpper()))
                    AddIssue(
                        "Unable to import order because the class: [" + _order.CustomerProfile.QbClass +
                        "] is not configured in Quickbooks.  Please be aware that this class is coming from the Customer Profile.",
                        "General", _order.CustomerProfile.QbClass);
                else
                    Log.Debug("[MS] QuickBooks class [" + _order.CustomerProfile.QbClass +
                              "] exists in QuickBooks.  Class appears okay.");
            }

            // A profile QuickBooks code takes precedence. When present, the tax code, the company
            // and import-as routes, and normal matching are all bypassed.
            if (_order.CustomerProfile?.QbCode.IsNotNullOrEmpty() == true)
            {
                Log.Debug("[MS] Checking Customer: This order has a customer profile [" + _order.CustomerProfile.Email +
                          "] containing a QuickBooks code of [" + _order.CustomerProfile.QbCode + "].  Checking that code.");
                ValidateCustomerProfile();
            }
            else
            {
                try
                {
                    string customerTaxCode = GetCustomerTaxCode();
                    Log.Debug("[MS] Checking Customer: Checking customer with a customer tax code of [" +
                              customerTaxCode + "]");
                    if (_merchant.Quickbooks == null)
                    {
                        Log.Warn("[MS] My QBAPI is null!  Cannot add customer.");
                        AddIssue("Could not validate customer [" + _cff.Email + "] for order [" + _order.OrderId +
                                 "] because QuickBooks connection is down.", "Customer");
                        return;
                    }

                    // Company matching needs both the setting and a non-empty formatted company. A
                    // setting that is on with no company falls through to the next route.
                    if (_merchant.Settings.ImportCustomerInformationByCompany && _cff.Company.IsNotNullOrEmpty())
                    {
                        Log.Debug("[MS] Checking Customer: DalbeVik Setting ImportCustomerInformationByCompany is TRUE and bill to company is present [" +
                                  _cff.Company + "].  Using that company to look for an existing customer in QuickBooks.");
                        ValidateCustomerByCompany(customerTaxCode, creditCardInfo);
                        return;
                    }

                    if (_importIndividualAs.IsNotNullOrEmpty())
                    {
                        Log.Debug("[MS] Checking Customer: DalbeVik Setting ImportIndividualAs is non-empty [" +
                                  _importIndividualAs + "], so checking to ensure [" + _importIndividualAs +
                                  "] exists in QuickBooks.");
                        // As in the company and normal routes, the tax list ID argument prefers
                        // the AVATAX item over the legacy tax list ID.
                        ValidateCustomerBySingleton(_order, _importIndividualAs, customerTaxCode,
                            _avataxListID.IsNotNullOrEmpty() ? _avataxListID : _legacyTaxListID, creditCardInfo);
                        return;
                    }

                    ValidateCustomerByNormal(customerTaxCode, creditCardInfo);
                }
                catch (QuickbooksException e)
                {
                    // Only QuickbooksException is turned into an issue here. Any other exception
                    // from these routes propagates to the catch blocks in Validate.
                    Log.Error(e);
                    AddIssue("Could not validate customer [" + _cff.Email + "] for order [" + _order.OrderId +
                             "] because of an unknown " +
                             string.Format("QuickBooks exception of Code=[{0}], Message=[{1}]", e.StatusCode,
                                 e.StatusMessage), "Customer");
                }
            }
        }

        private void ValidateCustomerByCompany(string customerTaxCode, ICreditCardInformation creditCardInfo)
        {
            // The value returned by AddCustomerByCompany becomes CustomerListId as is. The default
            // terms and customer type are resolved from the mapping before the call.
            _order.CustomerListId = _merchant.Quickbooks.AddCustomerByCompany(_cff, customerTaxCode,
                _avataxListID.IsNotNullOrEmpty() ? _avataxListID : _legacyTaxListID, creditCardInfo,
                _mapping.FindDefaultCustomerTerms(_merchant.Settings.DefaultCustomerTerms),
                _mapping.FindDefaultCustomerType(_merchant.Settings.DefaultCustomerType));
        }

        private void ValidateCustomerBySingleton(RestOrder order, string importIndividualAs, string customerTaxCode,
            string taxListID, ICreditCardInformation creditCardInfo)
        {
            // Card details are copied into a QuickbooksInvoice; without card info, the strings
            // stay null and the month and year are 0. The customer is identified only by the
            // import-as name placed in the company field. GetValue on the result becomes the
            // order's CustomerListId.
            QuickbooksInvoice invoice = new QuickbooksInvoice
            {
                CreditCardNumber = creditCardInfo != null ? creditCardInfo.CreditCardNumber : null,
                CreditCardAddress = creditCardInfo != null ? creditCardInfo.CreditCardAddress : null,
                CreditCardPostalCode = creditCardInfo != null ? creditCardInfo.CreditCardPostalCode : null,
                ExpirationMonth = creditCardInfo != null ? creditCardInfo.ExpirationMonth : 0,
                ExpirationYear = creditCardInfo != null ? creditCardInfo.ExpirationYear : 0,
                NameOnCard = creditCardInfo != null ? creditCardInfo.NameOnCard : null
            };
            order.CustomerListId = _merchant.Quickbooks.AddCustomerCompany(
                CustomerFormattedFields.CreateWithOnlyCompanyPopulated(importIndividualAs), customerTaxCode,
                taxListID, invoice,
                _mapping.FindDefaultCustomerTerms(_merchant.Settings.DefaultCustomerTerms),
                _mapping.FindDefaultCustomerType(_merchant.Settings.DefaultCustomerType)).GetValue();
        }

        private void ValidateCustomerByNormal(string customerTaxCode, ICreditCardInformation creditCardInfo)
        {
            string result = _merchant.Quickbooks.AddCustomerIndividualNonInteractive(_order, _cff, creditCardInfo,
                customerTaxCode, _avataxListID.IsNotNullOrEmpty() ? _avataxListID : _legacyTaxListID,
                _merchant.Settings.FirstMLast,
                _mapping.FindDefaultCustomerTerms(_merchant.Settings.DefaultCustomerTerms),
                _mapping.FindDefaultCustomerType(_merchant.Settings.DefaultCustomerType),
                _merchant.Settings.MatchOnNameAndEmail, _merchant.Settings.MatchOnNameAndZip,
                _merchant.Settings.AutomaticallyUpdateCustomer);
            // The API answers with a list ID or one of two literal strings. NOMATCH adds an issue.
            // FUZZY adds nothing and leaves CustomerListId unset, so the order can still pass, and
            // the next Validate call runs the customer step again. Any other string is stored as
            // the list ID.
            if (result.Equals("NOMATCH"))
            {
                AddIssue("Customer [" + _cff.Email + "] could not be automatically mapped to Quickbooks.  Please review.",
                    "Customer", null, _cff.Email, MappingIssue.Resolution.ReviewCustomerNoMatch);
            }
            else if (result.Equals("FUZZY"))
            {
                Log.Debug("[MS] Checking Customer: A fuzzy match was found.  Will allow merchant to manually review this match.");
            }
            else
            {
                Log.Debug("[MS] Checking Customer: Found/Created a customer customer with List ID=[" + result +
                          "], mapping order to that customer.");
                _order.CustomerListId = result;
            }
        }

        private void ValidateCustomerProfile()
        {
            // Looks up the profile's code as a full customer name. A null list ID adds an issue;
            // otherwise the ID is stored on the order.
            string listID = _merchant.Quickbooks.QueryCustomerByFullName(_order.CustomerProfile.QbCode);
            if (listID == null)
                AddIssue("Customer [" + _cff.Email + "] has a QuickBooks code of [" + _order.CustomerProfile.QbCode +
                         "] that is not found in QuickBooks.", "Customer", _order.CustomerProfile.QbCode, _cff.Email,
                    MappingIssue.Resolution.CreateQuickBooksCustomerProfileCode);
            else
                _order.CustomerListId = listID;
        }

        public string GetCustomerTaxCode()
        {
            // Starts as "TAX", or "NON" when the customer profile is tax exempt. The example below
            // shows how the later steps change that value.
            string taxCode = _order.CustomerProfile != null && _order.CustomerProfile.TaxExempt ? "NON" : "TAX";
            // Example: a profile that is not exempt starts at "TAX". With MarkCustomerNontaxable
            // on and no legacy code, the value becomes "NON". With a legacy code present, it stays
            // "TAX" regardless of that setting.
            if (_merchant.Settings.MarkCustomerNontaxable && _legacyTaxQuickbooksCode.IsNullOrEmpty())
            {
                taxCode = "NON";
            }

            // The Canadian version discards the value computed above. An exempt profile or a
            // missing legacy code gives _nonTaxableCode; otherwise the legacy code itself is
            // returned, for example "GST" is returned as "GST" instead of "TAX".
            if (_merchant.Settings.CanadianVersion)
            {
                if ((_order.CustomerProfile != null && _order.CustomerProfile.TaxExempt) ||
                    _legacyTaxQuickbooksCode.IsNullOrEmpty())
                {
                    taxCode = _nonTaxableCode;
                }
                else
                {
                    taxCode = _legacyTaxQuickbooksCode;
                }
            }
            return taxCode;
        }

        /// <summary>
        /// Builds card details from the order's card number, expiry, billing name, address line and
        /// zip in two cases. The first is the two merchant IDs compared below when
        /// ImportCreditCardInformation is on. The second is when ImportQbms is on and the QBMS
        /// details have extended details. The second case replaces the first. With neither, null is
        /// returned and the customer calls receive no card data.
        /// </summary>
        public CreditCardInfo GetCreditCardInfo()
        {
            CreditCardInfo creditCardInfo = null;
            if (BriroRenExtensions.EqualsIgnoreCase(_merchant.MerchantId, "39110") ||
                BriroRenExtensions.EqualsIgnoreCase(_merchant.MerchantId, "29340"))
            {
                // Both cases require a non-null card number. NameOnCard is the first name, a
                // single space, then the last name.
                if (_merchant.Settings.ImportCreditCardInformation && _order.CardNumber != null)
                    creditCardInfo = new CreditCardInfo
                    {
                        CreditCardNumber = _order.CardNumber,
                        ExpirationMonth = _order.CardExpMonth,
                        ExpirationYear = _order.CardExpYear,
                        NameOnCard = _order.BillToFirstName + " " + _order.BillToLastName,
                        CreditCardAddress = _order.BillToAddress1,
                        CreditCardPostalCode = _order.BillToZip
                    };
            }

            if (_merchant.Settings.ImportQbms && _order.CardNumber != null)
            {
                // Only orders whose QBMS details report extended details get card data in this
                // branch; others keep whatever the first branch produced, possibly null.
                if (_order.QbmsDetails.HasExtendedDetails)
                {
                    Log.Debug("[MS] Order has QBMS Extended Details.  Importing credit card information.");
                    creditCardInfo = new CreditCardInfo
                    {
                        CreditCardNumber = _order.CardNumber,
                        ExpirationMonth = _order.CardExpMonth,
                        ExpirationYear = _order.CardExpYear,
                        NameOnCard = _order.BillToFirstName + " " + _order.BillToLastName,
                        CreditCardAddress = _order.BillToAddress1,
                        CreditCardPostalCode = _order.BillToZip
                    };
                }
            }
            return creditCardInfo;
        }
    }
}
