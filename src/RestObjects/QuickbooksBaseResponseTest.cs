/*
 * Checks that a failed-login body from the service deserializes into the base response envelope
 * without throwing.
 */
#nullable disable
using System.IO;
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using log4net;


using DalbeVik.RestObjects;
using DalbeVik.DalbeVikQB;
using DalbeVik.Utils;
using FileMode = System.IO.FileMode;


namespace DalbeVik.RestObjects;

[TestFixture]
internal class QuickbooksBaseResponseTest
{
    [Test]
    public void TestJsonDeserializationOfBase()
    {
        // The body puts the details in an error object (message, code, status, info link) and has
        // a null metadata and a false success.
        string invalidTokenResponse =
            "{\"error\":{\"developer_message\":\"BriroRen server rejected credentials.  Please verify credentials and contact BriroRen support @support@vendor.example for further help.\",\"error_code\":\"UB - 001\",\"status\":403,\"more_info\":\"http://docs.vendor.example/err/UB-001\",\"user_message\":\"Invalid credentials  Cannot login.  4 remaining attempts before your IP address is blocked.\"},\"metadata\":null,\"success\":false}";
        // Because null values are ignored, the null metadata key is skipped and MetaData stays at
        // its default null; success maps to false.
        object parsedObject = JsonConvert.DeserializeObject(invalidTokenResponse, typeof(QuickbooksBaseResponse), new JsonSerializerSettings{NullValueHandling = NullValueHandling.Ignore});
        Assert.NotNull(parsedObject);
    }
}
