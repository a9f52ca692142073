using Zenject;

namespace zaltanix.corebase
{
    public class ChestFactory : Factory<ChestModel>
    {
    }
}
