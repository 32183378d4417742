// Stand-in for Zenject's PlaceholderFactory<TParam1, TValue> (bound with DiContainer.BindFactory):
// Create builds a TValue through the container, handing it the parameter.
namespace Zenject
{
    public class PlaceholderFactory<TParam1, TValue>
    {
        [Inject] private readonly DiContainer _container;

        public virtual TValue Create(TParam1 param)
        {
            return (TValue)_container.Instantiate(typeof(TValue), new TypeValuePair(typeof(TParam1), param));
        }
    }
}
