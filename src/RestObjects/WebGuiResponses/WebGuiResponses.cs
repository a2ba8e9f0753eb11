#nullable disable
using System.Collections.Generic;

namespace DalbeVik.RestObjects.WebGuiResponses;

/**
 * Payloads the bound methods hand to the page.
 */

public class CustomerMappingResponse
{
    /// <summary>
    /// RefreshOrders tells the page to reload its order list. SuggestRevalidate asks it to offer a
    /// fresh validation.
    /// </summary>
    public bool RefreshOrders { get; set; }
    public bool SuggestRevalidate { get; set; }
}

public class AddTaxResponse
{
    public bool RefreshOrders { get; set; }
    public bool SuggestRevalidate { get; set; }
}

public class Vendor
{
    public string VendorName { get; set; }
    public bool Selected { get; set; }
}

public class VendorListResponse
{
    public List<Vendor> VendorList { get; set; }
}
