/*
 * Checks that a request with no properties survives a Json.NET round trip: it is serialized,
 * echoed to the console and deserialized into a non-null object.
 */
#nullable disable
using System;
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
using Formatting = System.Xml.Formatting;


namespace DalbeVik.RestObjects;

[TestFixture]
internal class QuickbooksBaseRequestTest
{
    [Test]
    public void TestCreateJsonFromQuickbooksBaseReqeust()
    {
        QuickbooksBaseRequest baseRequest = new QuickbooksBaseRequest();
        // With no members on the type, the result is an empty JSON object, so NullValueHandling
        // has nothing to drop.
        string generatedJson = JsonConvert.SerializeObject(baseRequest, new JsonSerializerSettings{NullValueHandling = NullValueHandling.Ignore});
        Console.Write(generatedJson);
        // Passing the type makes the result a QuickbooksBaseRequest instead of a loosely typed
        // token.
        object parsedObject = JsonConvert.DeserializeObject(generatedJson, typeof(QuickbooksBaseRequest), new JsonSerializerSettings{NullValueHandling = NullValueHandling.Ignore});
        Assert.NotNull(parsedObject);
    }
}
