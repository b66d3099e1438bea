using System.Text.Json.Serialization;

namespace TFT.Dto
{
    /// <summary>
    /// Property names must match the JSON fields exactly, because System.Text.Json matches
    /// case-sensitively by default.
    /// </summary>
    public class MegaUrlDto
    {
        public string status { get; set; }      
        public string shortenedUrl { get; set; }   
    }
}
