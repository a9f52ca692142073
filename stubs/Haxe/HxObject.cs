// Stand-in for the Haxe C# runtime's haxe.lang.HxObject (the Haxe runtime that the generated tests were compiled against is not shipped).
namespace haxe.lang
{
    public class HxObject
    {
        public virtual object __hx_setField(string field, int hash, object value, bool handleProperties)
        {
            throw new HaxeException("No field " + field + " on " + GetType().FullName);
        }
    }
}
