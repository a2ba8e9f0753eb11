/*
 * Extends the base envelope with the tax code list read from the tax_codes key.
 */
#nullable disable
using System.Collections.Generic;
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeVik.RestObjects;

public class QuickbooksTaxCodesResponse : QuickbooksBaseResponse
{

    [JsonProperty("tax_codes")]
    public List<RestTaxCodes> TaxCodes { get; set; }

}
