namespace TFT.Dto
{
    /// <summary>
    /// Holds no members, so serializing it produces an empty JSON object.
    /// </summary>
    public class SaveFileDto
    {
    }
}
