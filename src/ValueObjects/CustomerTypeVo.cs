/*
 * Copies the list ID, name and full name out of a QuickBooks customer type query result into plain
 * strings; a part the result leaves null stays null here.
 */
using QBFC13Lib;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A QuickBooks customer type, as a query returned it.
    /// </summary>
    public class CustomerTypeVo
    {
        public CustomerTypeVo(ICustomerTypeRet ret)
        {
            ListId = ret.ListID?.GetValue();
            Name = ret.Name?.GetValue();
            FullName = ret.FullName?.GetValue();
        }

        public string ListId { get; }
        public string Name { get; }
        public string FullName { get; }

        public override string ToString()
        {
            return $"{nameof(ListId)}: {ListId}, {nameof(Name)}: {Name}, {nameof(FullName)}: {FullName}";
        }
    }
}
