namespace zaltanix.corebase
{
    public class ConfigurationStaticModel
    {
    }
}
