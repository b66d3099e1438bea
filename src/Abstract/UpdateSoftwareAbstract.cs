using System.Threading.Tasks;
using TFT.Interface;

namespace TFT.Abstract
{
    /// <summary>
    /// Adds no behaviour. It only restates the interface members as public abstract.
    /// </summary>
    public abstract class UpdateSoftwareAbstract : UpdateSoftwareImpl
    {
        public abstract Task<bool> CheckSoftware();

        public abstract void Update();
    }
}
