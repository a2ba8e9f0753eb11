using System;
using System.IO;
using NUnit.Framework;
using DalbeVik.DAO;
using DalbeVik.ValueObjects;

namespace DalbeVik
{
    /// <summary>
    /// Points the program's data folder at a new temporary folder before any test runs, and
    /// stores the active merchant DEMO that MerchantDaoTest expects.
    /// </summary>
    [SetUpFixture]
    public class TestDataFolder
    {
        public static string Root { get; private set; }

        [OneTimeSetUp]
        public void CreateDataFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "dalbevik-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            Assert.That(App.DbDirectory, Does.StartWith(Root), "tests must never use the user's data folder");
            MerchantDao.InsertUpdateMerchantAccount(new MerchantAccountVo { MerchantId = "DEMO", AccessToken = "DEMO-TOKEN" });
            MerchantDao.InsertUpdateActiveMerchant("DEMO");
        }

        [OneTimeTearDown]
        public void RemoveDataFolder()
        {
            Directory.Delete(Root, true);
        }
    }
}
