namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     Card data of an order that is imported onto the QuickBooks customer.
    /// </summary>
    public class CreditCardInfo : ICreditCardInformation
    {
        public string CreditCardNumber { get; set; }
        public int ExpirationMonth { get; set; }
        public int ExpirationYear { get; set; }
        public string NameOnCard { get; set; }
        public string CreditCardAddress { get; set; }
        public string CreditCardPostalCode { get; set; }
    }
}
