namespace TFT.Dto
{
    /// <summary>
    /// Named as the time service's JSON names its field.
    /// </summary>
    public class WorldTimeDataDto
    {
        public string utc_datetime { get; set; }
    }
}
