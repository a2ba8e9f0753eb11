#nullable disable
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.RestObjects.WebGuiResponses;

/**
 * An order's customer beside the QuickBooks customer it may be mapped to.
 */

public class CustomerComparison
{
    /// <summary>
    /// The customer must not be null. Any field QuickBooks left out of its answer comes through as
    /// null rather than failing.
    /// </summary>
    public CustomerComparison(string orderId, string quickbooksCode, CustomerFormattedFields cff, ICustomerRet customer)
    {
        OrderId = orderId;
        QuickbooksCode = quickbooksCode;
        OrderCustomer = cff;
        QuickbooksCustomer = new CustomerFormattedFields
        {
            Name = customer.FullName?.GetValue(),
            Company = customer.CompanyName?.GetValue(),
            FirstName = customer.FirstName?.GetValue(),
            LastName = customer.LastName?.GetValue(),
            Email = customer.Email?.GetValue(),
            Phone = customer.Phone?.GetValue(),
            BillAddress = Address(customer.BillAddress),
            ShipAddress = Address(customer.ShipAddress)
        };
    }

    public string OrderId { get; }
    public string QuickbooksCode { get; }
    public CustomerFormattedFields OrderCustomer { get; }
    public CustomerFormattedFields QuickbooksCustomer { get; }

    /// <summary>
    /// Null when QuickBooks returned no address of that kind, so the page can tell a missing
    /// address from an empty one.
    /// </summary>
    private static CustomerAddress Address(IAddress address)
    {
        return address == null
            ? null
            : new CustomerAddress(address.Addr1?.GetValue(), address.Addr2?.GetValue(), address.City?.GetValue(), address.State?.GetValue(),
                address.PostalCode?.GetValue(), address.Country?.GetValue());
    }
}
