/*
 * Extends the base envelope with the integration status, an import-timing string and the
 * accounting codes that still need configuration.
 */
#nullable disable
using System.Collections.Generic;
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DalbeVik.RestObjects;

namespace DalbeVik.RestObjects;

internal class QuickbooksIntegrationStatusResponse : QuickbooksBaseResponse
{

    [JsonProperty("integration_status")]
    public string IntegrationStatus { get; set; }

    [JsonProperty("when_to_import")]
    public string WhenToImport { get; set; }

    [JsonProperty("needs_configuration")]
    public List<QuickbooksAccountingCode> NeedsConfigurationList { get; set; }

}
