/*
 * Defines a read-write contract for a card's number, expiry month and year, holder name, address
 * and postal code.
 */
namespace DalbeVik.ValueObjects
{
    public interface ICreditCardInformation
    {
        string CreditCardNumber { get; set; }
        int ExpirationMonth { get; set; }
        int ExpirationYear { get; set; }
        string NameOnCard { get; set; }
        string CreditCardAddress { get; set; }
        string CreditCardPostalCode { get; set; }
    }
}
