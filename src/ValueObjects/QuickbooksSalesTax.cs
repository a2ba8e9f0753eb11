namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A sales tax item to add to QuickBooks. TaxRate is a percentage (7.25 for 7.25%).
    /// </summary>
    public class QuickbooksSalesTax
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal TaxRate { get; set; }
        public string TaxVendorRefListId { get; set; }

        public override string ToString()
        {
            return $"{nameof(Name)}: {Name}, {nameof(Description)}: {Description}, {nameof(TaxRate)}: {TaxRate}, {nameof(TaxVendorRefListId)}: {TaxVendorRefListId}";
        }
    }
}
