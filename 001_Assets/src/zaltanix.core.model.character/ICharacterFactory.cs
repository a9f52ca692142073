namespace zaltanix.core.model.character
{
    public interface ICharacterFactory<TCharacter, TStatic, TDynamic>
        where TCharacter : Character
        where TStatic : CharacterStaticModel
        where TDynamic : CharacterDynamicModel
    {
        TCharacter Create(TStatic staticModel, TDynamic dynamicModel);
    }
}
