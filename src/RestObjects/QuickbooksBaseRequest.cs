#nullable disable
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeVik.RestObjects;

/**
 * Base REST request object for QuickBooks.  This object can be reused for any call that does not accept any parameters.
 */

public class QuickbooksBaseRequest
{
}
