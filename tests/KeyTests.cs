using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using TFT.Dto;
using TFT.Key;
using Xunit;

namespace TFT.Tests
{
    public class KeyTests : StandIns
    {
        [Fact]
        public void EncryptedFileReadsBackOnlyWithItsPassword()
        {
            byte[] data = Encoding.UTF8.GetBytes("{\"utc_datetime\":\"2026-12-13T14:03:32.123456+00:00\"}");
            File.WriteAllBytes("plain.txt", data);
            Encryption.EncryptFile("plain.txt", "cipher.bin", "password");
            Assert.Equal(data, Decryption.DecryptFile("cipher.bin", "password"));
            // A wrong password may throw or give other bytes; either passes.
            try
            {
                Assert.NotEqual(data, Decryption.DecryptFile("cipher.bin", "wrong password"));
            }
            catch (CryptographicException)
            {
            }
        }

        [Fact]
        public async Task GetTimeReturnsTheTimeServiceJson()
        {
            WorldTimeDataDto time = JsonSerializer.Deserialize<WorldTimeDataDto>(await new GetKey().GetTime());
            // The returned time must be within the last minute, in UTC.
            Assert.InRange(DateTime.Parse(time.utc_datetime).ToUniversalTime(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public async Task CheckKeyAcceptsASavedKeyForSixHours()
        {
            var getKey = new GetKey();
            // The base constructor deleted the key file, so no key is saved yet.
            Assert.Equal(0, await getKey.CheckKey());

            getKey.KeySave();
            // KeySave's files are polled for rather than assumed ready on return.
            WaitFor(() => File.Exists(KeyFile) && !File.Exists(GetKey.DATA_KEY_PATH));
            Assert.Equal(1, await getKey.CheckKey());

            // A key saved seven hours ago, past the six-hour limit, encrypted as KeySave does;
            // CheckKey drops it without a message.
            File.WriteAllText("old.txt", "{\"utc_datetime\":\"" + DateTime.UtcNow.AddHours(-7).ToString("o") + "\"}");
            Encryption.EncryptFile("old.txt", KeyFile, GetKey.KEY_ENCRYPT);
            Assert.Equal(0, await getKey.CheckKey());
            Assert.False(File.Exists(KeyFile));
            Assert.Empty(Shown);
        }

        [Fact]
        public async Task CheckKeyDeletesAnUnreadableKeyFile()
        {
            // Content that does not decrypt makes CheckKey delete the file and show
            // errKeyIncorrect.
            File.WriteAllText(KeyFile, "not a key file written by KeySave");
            Assert.Equal(0, await new GetKey().CheckKey());
            Assert.False(File.Exists(KeyFile));
            Assert.Equal(new[] { MainForm.messagesLanguage["errKeyIncorrect"] }, Shown);
        }

        [Fact]
        public async Task WithoutTheTimeServiceCheckKeyKeepsTheKeyFile()
        {
            string timeUrl = GetKey.WORLD_TIME_URL;
            // FreePort gives a port nothing listens on, so the time request fails.
            GetKey.WORLD_TIME_URL = "http://127.0.0.1:" + FreePort() + "/api/timezone/Etc/UTC";
            try
            {
                Assert.Null(await new GetKey().GetTime());
                File.WriteAllText(KeyFile, "");
                // Without the time, CheckKey returns 2, keeps even an unreadable file and shows
                // errInternet.
                Assert.Equal(2, await new GetKey().CheckKey());
                Assert.True(File.Exists(KeyFile));
                Assert.Equal(new[] { MainForm.messagesLanguage["errInternet"] }, Shown);
            }
            finally
            {
                GetKey.WORLD_TIME_URL = timeUrl;
            }
        }

        [Fact]
        public async Task CreateLinkSetsTheKeyOnlyWhenTheShortenerSucceeds()
        {
            var getKey = new GetKey();
            Assert.StartsWith(Url + "/s/", await getKey.CreateLink());
            // A successful link sets an 18-character key.
            Assert.Equal(18, getKey.genarateKey.Length);

            string api = GetKey.API_MEGAURL_IN;
            // With API_MEGAURL_IN emptied, CreateLink returns null and genarateKey stays empty.
            GetKey.API_MEGAURL_IN = "";
            try
            {
                var refused = new GetKey();
                Assert.Null(await refused.CreateLink());
                Assert.Equal("", refused.genarateKey);
            }
            finally
            {
                // The static is restored so later tests reach the local server.
                GetKey.API_MEGAURL_IN = api;
            }
        }
    }
}
