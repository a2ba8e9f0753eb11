/*
 * NUnit tests that call the static MerchantDao methods directly, so every test shares that class's
 * state and whatever stored data it reads. The registry test checks a starting condition, changes
 * the storage mode and then restores it. The other tests expect existing data, such as a "DEMO"
 * merchant. TestGetMerchants also points MerchantDao at its own database file before seeding three
 * accounts.
 */
using System;
using LiteDB;
using NUnit.Framework;
using DalbeVik.ValueObjects;

namespace DalbeVik.DAO
{
    [TestFixture]
    class MerchantDaoTest
    {
        [Test]
        public void TestIsRegistryBeingUsed()
        {
            // The assertion expects a fresh state in which the registry is not yet in use.
            var registryBeingUsed = MerchantDao.IsRegistryBeingUsed();
            Assert.False(registryBeingUsed, "registry should not being used.");
            MerchantDao.ConvertToRegistry();
            var proxySettingsVo = MerchantDao.GetProxySettings();
            Assert.NotNull(proxySettingsVo);
            // Restores the earlier state so the assertion above holds again on the next run.
            MerchantDao.ResetRegistryForFurtherTesting();
        }

        [Test]
        public void TestDecryptedMerchantAccount()
        {
            var merchantAccountVo = MerchantDao.GetMerchantAccount("DEMO");
            Assert.NotNull(merchantAccountVo);
            Console.WriteLine(merchantAccountVo);
        }

        [Test]
        public void TestGetMerchantAccounts()
        {
            var merchantAccounts = MerchantDao.GetMerchantAccounts();
            Assert.NotZero(merchantAccounts.Count);
            Console.WriteLine("Listing out accounts.");
            foreach (var merchant in merchantAccounts)
            {
                Console.WriteLine(merchant.MerchantId);
            }
            Console.WriteLine("Done listing accounts.");
        }

        [Test]
        public void TestGetActiveMerchant()
        {
            var activeMerchantId = MerchantDao.GetActiveMerchant();
            Assert.AreEqual(activeMerchantId, "DEMO");
            Console.WriteLine(activeMerchantId);
        }

        [Test]
        public void TestGetMerchants()
        {
            var testDatabase = "DalbeVikTest_Get.db";
            // DatabaseName is set through the type, so the change stays in effect for any test
            // that runs after this one in the same process.
            MerchantDao.DatabaseName = testDatabase;
            var vo1 = new MerchantAccountVo
            {
                MerchantId = "MID1",
                AccessToken = "BLAHBLAHBLAH"
            };
            
            var vo2 = new MerchantAccountVo
            {
                MerchantId = "MID2",
                AccessToken = "BLAHBLAHBLAH"
            };
            
            var vo3 = new MerchantAccountVo
            {
                MerchantId = "MID3",
                AccessToken = "BLAHBLAHBLAH"
            };

            // A LiteException from any insert skips the rest of the inserts, and the test
            // continues against whatever rows the file already holds.
            try
            {
                MerchantDao.InsertUpdateMerchantAccount(vo1);
                MerchantDao.InsertUpdateMerchantAccount(vo2);
                MerchantDao.InsertUpdateMerchantAccount(vo3);
            }
            catch (LiteException)
            {
                Console.WriteLine("merchant records already exist in the database.  skipping insert.");
            }

            var accountList = MerchantDao.GetMerchantAccounts();
            // The file must hold exactly these three accounts and no others.
            Assert.AreEqual(3, accountList.Count, "Expected Count=3 from database merchants");
            
            // These checks assume the list comes back in MID1, MID2, MID3 order.
            Assert.AreEqual(vo1.MerchantId, accountList[0].MerchantId);
            Assert.AreEqual(vo1.AccessToken, accountList[0].AccessToken);
            Assert.AreEqual(vo2.MerchantId, accountList[1].MerchantId);
            Assert.AreEqual(vo2.AccessToken, accountList[1].AccessToken);
        }
    }
}
