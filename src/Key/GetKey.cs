using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using TFT.Dto;


namespace TFT.Key
{
    /// <summary>
    /// Issues and checks a key that is valid for six hours from the online UTC time saved with it.
    /// </summary>
    public class GetKey
    {
        /// <summary>
        /// The plaintext time exists here only between writing and encryption.
        /// </summary>
        public static string DATA_KEY_PATH = "key.txt";
        public static string KEY_ENCRYPT = "YOUR_ENCRYPTION_KEY";
        // Time service
        public static string WORLD_TIME_URL = ConfigurationManager.AppSettings["WORLD_TIME_URL"] ?? "http://worldtimeapi.org/api/timezone/Etc/UTC";
        // MEGAURL LINK
        public static string MEGAURL = ConfigurationManager.AppSettings["MEGAURL"] ?? "https://megaurl.in/api?api=";
        public static string API_MEGAURL_IN  = "YOUR_MEGAURL_API_KEY";
        // Link lay key chinh
        public static string GITHUB_KEY_URL = "https://bribeza.github.io/KeyPage"; 
        public string genarateKey = "";              
        /// <summary>
        /// Returns the time service's raw JSON, or null after 50 failed attempts 200 ms apart.
        /// Errors are swallowed, so callers must check for null.
        /// </summary>
        public async Task<string> GetTime()
        {
            HttpClient client = new HttpClient();
            string worldTimeUrl = WORLD_TIME_URL;
            int maxRetries = 50;
            int delayMilliseconds = 200; // Thời gian chờ giữa các lần thử

            // Thử kết nối đến server tối đa maxRetries lần
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(worldTimeUrl);

                    // Kiểm tra nếu request thành công
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonString = await response.Content.ReadAsStringAsync();
                        return jsonString;
                    }
                }
                catch (Exception ex)
                {

                }

                // Chờ trước khi thử lại
                await Task.Delay(delayMilliseconds);
            }
            // Kết nối server thất bại 
            return null;            
        }

        /// <summary>
        /// Sends base64 of a 30-char key and a 10-char confirm string, joined by "_", to the
        /// shortener. genarateKey is set only when the shortener reports success.
        /// </summary>
        public async Task<string> CreateLink()
        {
            HttpClient client = new HttpClient();
            
            string keyString = GenerateRandomString(30);         

            string encodestring = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(keyString));            

            string confirmString = GenerateRandomString(10);
            string encodeConfirmString = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(confirmString));

            string megaUrl = (MEGAURL + API_MEGAURL_IN + "&url=" + GITHUB_KEY_URL + "/?key=" + encodestring + "_" + encodeConfirmString);
            // base64(line1)_base64(line2)
            // 1 Key, 2 confirm
            HttpResponseMessage response = await client.GetAsync(megaUrl);
            // Kiểm tra nếu request thành công
            if (response.IsSuccessStatusCode)
            {
                string jsonString = await response.Content.ReadAsStringAsync();

                MegaUrlDto megaUrlData = JsonSerializer.Deserialize<MegaUrlDto>(jsonString);

                if(megaUrlData.status.Equals("success"))
                {
                    StringBuilder mixedString = new StringBuilder();
                    // Characters alternate while both strings last, then the rest of the key
                    // follows. For example, "abc" and "12" give "a1b2c".
                    int maxLength = Math.Max(keyString.Length, confirmString.Length);
                    for (int i = 0; i < maxLength; i++)
                    {
                        if (i < keyString.Length)
                            mixedString.Append(keyString[i]);
                        if (i < confirmString.Length)
                            mixedString.Append(confirmString[i]);
                    }
                    string convertKey = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(mixedString.ToString()));                    
                    // The expected key is base64 characters 10 to 27. The 40 ASCII characters
                    // encode to 56 base64 characters, so this range always fits.
                    genarateKey = convertKey.Substring(10, 18);
                    // lay url rút gọn
                    return megaUrlData.shortenedUrl;
                }                  
            }
            else
            {
                MessageBox.Show($"Error: {response.StatusCode}");
                return null;
            }
            // Reached when the shortener answers but its status is not "success". No message is
            // shown.
            return null;
        }

        /// <summary>
        /// Draws each character uniformly from 36 lowercase letters and digits.
        /// </summary>
        public static string GenerateRandomString(int length)
        {
            char[] chars = new char[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] randomByte = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // Bytes 252 and above are redrawn because 252 is 7 × 36. Keeping them would
                    // favour the first four characters.
                    do
                    {
                        rng.GetBytes(randomByte);
                    }
                    while (randomByte[0] >= 252);
                    chars[i] = "abcdefghijklmnopqrstuvwxyz0123456789"[randomByte[0] % "abcdefghijklmnopqrstuvwxyz0123456789".Length];
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// This is async void, so callers cannot await it. A check made right after the call may
        /// still find no key file.
        /// </summary>
        public async void KeySave()
        {
            try
            {
                // If GetTime returned null, t.ToString() throws, the catch shows it, and no key
                // file is written.
                string t = await GetTime();
                File.WriteAllText(DATA_KEY_PATH, t.ToString());
                Encryption.EncryptFile(DATA_KEY_PATH, "dataKey.encryptFile", GetKey.KEY_ENCRYPT);
                // The plaintext file is deleted only after encryption succeeds. If encryption
                // throws, the file stays on disk.
                File.Delete(DATA_KEY_PATH);
            }
            catch(Exception er)
            {
                MessageBox.Show(er.ToString());
            }
            
            
        }

        /// <summary>
        /// Returns 0 for no valid key (missing, expired or unreadable), 1 for valid, and 2 when
        /// online time is unavailable. The file is kept in case 2.
        /// </summary>
        public async Task<int> CheckKey()
        {
            try
            {
                if (!File.Exists("dataKey.encryptFile"))
                {
                    return 0;
                }
                string timeNow = await GetTime();
                if(timeNow == null)
                {
                    MessageBox.Show(MainForm.messagesLanguage["errInternet"].ToString(),
                        MainForm.messagesLanguage["Error"].ToString(),
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Error);
                    return 2;
                }

                byte[] encryptData = Decryption.DecryptFile("dataKey.encryptFile", KEY_ENCRYPT);            
                WorldTimeDataDto keyData = JsonSerializer.Deserialize<WorldTimeDataDto>(Encoding.UTF8.GetString(encryptData));
                WorldTimeDataDto worldTIme = JsonSerializer.Deserialize<WorldTimeDataDto>(timeNow);

                DateTime timeKey = DateTime.Parse(keyData.utc_datetime);
                // Age is measured against online UTC time, not the local clock; 360 minutes is six
                // hours. A negative difference also counts as valid.
                double differenceInMinutes = (DateTime.Parse(worldTIme.utc_datetime) - timeKey).TotalMinutes;
                if (differenceInMinutes > 360)
                {
                    File.Delete("dataKey.encryptFile");
                    return 0;
                }
                else
                {
                    
                    return 1;
                }                 
            }
            catch (Exception er)
            {
                // Any decrypt or parse failure removes the key file, so the next check returns 0
                // until a new key is saved.
                if (File.Exists("dataKey.encryptFile"))
                {
                    File.Delete("dataKey.encryptFile");
                }
                MessageBox.Show(MainForm.messagesLanguage["errKeyIncorrect"].ToString(),
                                MainForm.messagesLanguage["Error"].ToString(),
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Error);
                return 0;
            }                       
        }
    }
}
