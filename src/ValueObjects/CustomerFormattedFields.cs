/*
 * Turns an order's bill-to and ship-to data into customer fields cut to fixed lengths, and builds
 * the customer's QuickBooks name from those cut fields. The order-based constructor cuts each
 * field through Cut. CustomerAddress does the same for six address parts. Fields that no
 * constructor sets stay null.
 */
using DalbeVik.RestObjects;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     An order's customer, formatted as QuickBooks stores a customer: the bill-to person and
    ///     company, cut to the lengths QuickBooks takes.
    /// </summary>
    public class CustomerFormattedFields
    {
        /// <summary>
        /// Leaves every field null. The object initializer in CreateWithOnlyCompanyPopulated relies
        /// on this constructor.
        /// </summary>
        public CustomerFormattedFields()
        {
        }

        public CustomerFormattedFields(RestOrder order, SettingsVo settings)
        {
            Company = Cut(order.BillToCompany, 41);
            FirstName = Cut(order.BillToFirstName, 25);
            LastName = Cut(order.BillToLastName, 25);
            Email = Cut(order.Email, 1023);
            Phone = Cut(order.BillToPhone, 21);
            BillAddress = new CustomerAddress(order.BillToAddress1, order.BillToAddress2, order.BillToCity, order.BillToState, order.BillToZip, order.BillToCountry);
            ShipAddress = new CustomerAddress(order.ShipToAddress1, order.ShipToAddress2, order.ShipToCity, order.ShipToState, order.ShipToZip, order.ShipToCountry);
            // Has to run after Company, FirstName and LastName are set, because CustomerName reads
            // those already cut properties; moved earlier, it would build the name from nulls.
            Name = CustomerName(settings.ImportCustomerInformationByCompany, settings.FirstMLast);
        }

        /// <summary>
        ///     The customer's name in QuickBooks as the settings make it.
        /// </summary>
        public string Name { get; set; }
        public string Company { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public CustomerAddress BillAddress { get; set; }
        public CustomerAddress ShipAddress { get; set; }

        /// <summary>
        ///     The company when named by company and there is one; else "First Last" (firstMLast)
        ///     or "Last, First".
        /// </summary>
        public string CustomerName(bool byCompany, bool firstMLast)
        {
            // With byCompany and a company, the company wins. Otherwise FirstName "Ann" and
            // LastName "Lee" give "Ann Lee" with firstMLast, or "Lee, Ann" without it. Null parts
            // concatenate as empty text, so a missing first name gives "Lee, ".
            string name = byCompany && Company.IsNotNullOrEmpty() ? Company : firstMLast ? FirstName + " " + LastName : LastName + ", " + FirstName;
            // Trimming spaces and commas at both ends turns "Lee, " into "Lee", and two missing
            // names into "". The result is cut to 41 characters, the same limit as Company.
            return Cut(name.Trim(' ', ','), 41);
        }

        /// <summary>
        /// Company and Name both take the value as given, without Cut, so a longer company is not
        /// shortened here. Both addresses stay null.
        /// </summary>
        public static CustomerFormattedFields CreateWithOnlyCompanyPopulated(string company)
        {
            return new CustomerFormattedFields { Company = company, Name = company };
        }

        internal static string Cut(string value, int length)
        {
            // Null comes back as null, and text no longer than length comes back unchanged.
            // Otherwise the first length characters are kept, as in Cut("ABCDEF", 4) giving
            // "ABCD".
            return value == null || value.Length <= length ? value : value.Substring(0, length);
        }
    }

    public class CustomerAddress
    {
        /// <summary>
        /// Each part goes through Cut, so a null part stays null and a long one is shortened; a
        /// 15-character postal code keeps its first 13 characters.
        /// </summary>
        public CustomerAddress(string addr1, string addr2, string city, string state, string postalCode, string country)
        {
            Addr1 = CustomerFormattedFields.Cut(addr1, 41);
            Addr2 = CustomerFormattedFields.Cut(addr2, 41);
            City = CustomerFormattedFields.Cut(city, 31);
            State = CustomerFormattedFields.Cut(state, 21);
            PostalCode = CustomerFormattedFields.Cut(postalCode, 13);
            Country = CustomerFormattedFields.Cut(country, 31);
        }

        public string Addr1 { get; }
        public string Addr2 { get; }
        public string City { get; }
        public string State { get; }
        public string PostalCode { get; }
        public string Country { get; }
    }
}
