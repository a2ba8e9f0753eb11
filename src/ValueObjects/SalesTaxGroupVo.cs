using QBFC13Lib;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A QuickBooks sales tax group, as a query returned it.
    /// </summary>
    public class SalesTaxGroupVo
    {
        public SalesTaxGroupVo(IItemSalesTaxGroupRet ret)
        {
            ListId = ret.ListID?.GetValue();
            Name = ret.Name?.GetValue();
        }

        public string ListId { get; }
        public string Name { get; }

        public override string ToString()
        {
            return $"{nameof(ListId)}: {ListId}, {nameof(Name)}: {Name}";
        }
    }
}
