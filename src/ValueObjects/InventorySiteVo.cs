using QBFC13Lib;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A QuickBooks inventory site, as a query returned it.
    /// </summary>
    public class InventorySiteVo
    {
        public InventorySiteVo(IInventorySiteRet ret)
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
