namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     A QuickBooks vendor, such as a sales tax agency.
    /// </summary>
    public class QuickbooksVendor
    {
        public string ListId { get; set; }
        public string Name { get; set; }
    }
}
