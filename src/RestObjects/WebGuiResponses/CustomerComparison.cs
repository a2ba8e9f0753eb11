#nullable disable
using System;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.RestObjects.WebGuiResponses;

/**
 * An order's customer beside the QuickBooks customer it may be mapped to.
 */

public class CustomerComparison
{
    public CustomerComparison(string orderId, string quickbooksCode, CustomerFormattedFields cff, ICustomerRet customer)
    {
        throw new NotImplementedException("The QuickBooks side (issue 4)");
    }
}
