/*
 * Pool type that supplies and takes back buff battle animation instances.
 */
namespace BAT
{
	public class BuffsAnimationPool : SimplePool<BuffsBattleAnimation>
	{
		public BuffsAnimationPool()
		{
		}
	}
}
