using QBFC13Lib;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A QuickBooks sales tax item, as a query returned it. EditSequence is what a later
    ///     modification of the item must send.
    /// </summary>
    public class SalesTaxItemVo
    {
        public SalesTaxItemVo(IItemSalesTaxRet ret)
        {
            ListId = ret.ListID?.GetValue();
            EditSequence = ret.EditSequence?.GetValue();
            Name = ret.Name?.GetValue();
            if (ret.TaxRate != null) TaxRate = ret.TaxRate.GetValue();
        }

        public string ListId { get; }
        public string EditSequence { get; }
        public string Name { get; }
        public double TaxRate { get; }

        public override string ToString()
        {
            return $"{nameof(ListId)}: {ListId}, {nameof(Name)}: {Name}, {nameof(TaxRate)}: {TaxRate}, {nameof(EditSequence)}: {EditSequence}";
        }
    }
}
