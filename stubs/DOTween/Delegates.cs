// Stand-in for DOTween's delegates (DG.Tweening, DG.Tweening.Core): tween callbacks and the getter/setter pair a tween drives.
namespace DG.Tweening
{
	public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}
