namespace TFT.Dto
{
    /// <summary>
    /// The fields of the latest release that the update check reads.
    /// </summary>
    public class UpdateSoftwareDto
    {
        public string tag_name { get; set; }
        public string html_url { get; set; }
    }
}
