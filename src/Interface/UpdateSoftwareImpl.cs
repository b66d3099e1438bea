using System.Threading.Tasks;

namespace TFT.Interface
{
    /// <summary>
    /// CheckSoftware decides whether a newer release exists, and Update acts on that result.
    /// </summary>
    interface UpdateSoftwareImpl
    {
        Task<bool> CheckSoftware();

        void Update();
    }
}
