/*
 * Holds one merchant's import settings as plain properties that LiteDB stores, keyed by merchant.
 */
using LiteDB;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     The import settings of one merchant, as the settings screen edits them.
    /// </summary>
    public class SettingsVo
    {
        /// <summary>
        /// BsonId makes MerchantId the LiteDB document id, so a collection holds at most one
        /// settings record per merchant.
        /// </summary>
        [BsonId]
        public string MerchantId { get; set; }

        public string AnnouncementLevel { get; set; }
        public bool ManualImport { get; set; }
        public bool CanadianVersion { get; set; }
        public bool UseAvatax { get; set; }
        public bool UseLegacyTaxCodeMethod { get; set; }
        public bool MarkCustomerNontaxable { get; set; }
        public string ItemTaxCodeOverride { get; set; }
        public bool ImportAsInvoice { get; set; }
        public bool ImportClass { get; set; }
        public bool SbtToOrderClass { get; set; }
        public bool StoreFrontToOrderClass { get; set; }
        public bool ImportSalesRep { get; set; }
        public bool ImportTerms { get; set; }
        public string DefaultInvoiceTerms { get; set; }
        public bool IgnoreKitComponentItems { get; set; }
        public bool UseDefaultItemDescriptions { get; set; }
        public string DepositToAccount { get; set; }
        public bool ImportCreditCardInformation { get; set; }
        public bool ImportQbms { get; set; }
        public string ImportIndividualAs { get; set; }
        /// <summary>
        /// Passed to CustomerFormattedFields.CustomerName as byCompany, so a present company
        /// becomes the QuickBooks customer name.
        /// </summary>
        public bool ImportCustomerInformationByCompany { get; set; }
        /// <summary>
        /// Passed to CustomerName as firstMLast, choosing "First Last" over "Last, First".
        /// </summary>
        public bool FirstMLast { get; set; }
        public bool MatchOnNameAndEmail { get; set; }
        public bool MatchOnNameAndZip { get; set; }
        public bool AutomaticallyUpdateCustomer { get; set; }
        /// <summary>
        /// Looked up in MappingVo.TermsList through FindDefaultCustomerTerms by upper-cased name.
        /// </summary>
        public string DefaultCustomerTerms { get; set; }
        /// <summary>
        /// Looked up in MappingVo.CustomerTypeList through FindDefaultCustomerType by upper-cased
        /// name.
        /// </summary>
        public string DefaultCustomerType { get; set; }
        public string DefaultSalesRep { get; set; }
    }
}
