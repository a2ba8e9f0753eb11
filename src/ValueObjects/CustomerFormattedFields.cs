using System;
using DalbeVik.RestObjects;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     An order's customer, formatted as QuickBooks stores a customer.
    /// </summary>
    public class CustomerFormattedFields
    {
        private const string Issue = "The QuickBooks side (issue 4)";

        public CustomerFormattedFields(RestOrder order, SettingsVo settings)
        {
            throw new NotImplementedException(Issue);
        }

        public string Company { get; set; }
        public string Email { get; set; }

        public static CustomerFormattedFields CreateWithOnlyCompanyPopulated(string company) => throw new NotImplementedException(Issue);
    }
}
