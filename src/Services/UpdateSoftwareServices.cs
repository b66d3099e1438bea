using System;
using System.Configuration;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using TFT.Abstract;
using TFT.Dto;

namespace TFT.Services
{
    /// <summary>
    /// Compares the latest published release tag with TAG_BASE and keeps its page address for
    /// Update.
    /// </summary>
    public class UpdateSoftwareServices : UpdateSoftwareAbstract
    {
        public static string BaseCommit = "";

        // TAG Version
        public static string TAG_BASE = "1.1.0";

        // Link Download
        public static string Github_Link_Download_newVersion = "";

        // Latest release
        public static string GITHUB_REPO = ConfigurationManager.AppSettings["GITHUB_REPO"] ?? "https://api.github.com/repos/BribeZa/TFT-Auto-Buy/releases/latest";

        public override async Task<bool> CheckSoftware()
        {
            HttpClient client = new HttpClient();
            // The GitHub API rejects requests that carry no User-Agent header.
            client.DefaultRequestHeaders.UserAgent.ParseAdd("request");
            // Up to 50 attempts 200 ms apart, so about 10 seconds of waiting plus request time
            // before returning false.
            int maxRetries = 50;
            int delayMilliseconds = 200; // Thời gian chờ giữa các lần thử

            // Thử kết nối đến server tối đa maxRetries lần
            for (int attempt = 1; attempt <= maxRetries; attempt++)
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(GITHUB_REPO);

                    // Kiểm tra nếu request thành công
                    if (response.IsSuccessStatusCode)
                    {
                        string jsonString = await response.Content.ReadAsStringAsync();
                        UpdateSoftwareDto json = JsonSerializer.Deserialize<UpdateSoftwareDto>(jsonString);



                        // Any tag that differs from TAG_BASE as a string is reported as an update,
                        // not only a higher one.
                        if (json.tag_name != TAG_BASE)
                        {
                            Github_Link_Download_newVersion = json.html_url;
                            return true;
                        }
                        else
                        {

                            return false;
                        }

                    }
                }
                catch (Exception)
                {

                    // Only thrown exceptions reach here, and the user is told once, when the last
                    // attempt throws. A non-success status skips to the delay and the next attempt.
                    if (attempt == maxRetries)
                    {
                        MessageBox.Show("Can't connect to Network");
                    }
                }

                // Chờ trước khi thử lại
                await Task.Delay(delayMilliseconds);
            }

            return false;


        }
        /// <summary>
        /// Opens the release page through the shell. Call it only after CheckSoftware returned
        /// true, because until then the address is empty.
        /// </summary>
        public override void Update()
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = Github_Link_Download_newVersion,
                UseShellExecute = true
            });
        }
    }
}
