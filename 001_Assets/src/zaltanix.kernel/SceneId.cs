namespace zaltanix.kernel
{
    public enum SceneId
    {
        CITY_SCENE = 1
    }
}
