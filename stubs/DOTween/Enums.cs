// Stand-in for DOTween's enums (the DOTween asset is not available outside Unity).
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        OutElastic,
        OutBack,
        InOutBack,
        Flash
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public delegate void TweenCallback();
}
